// MgfxPack: packs hand-written GLSL pixel shaders (src/Shaders/<Name>.glsl) into MGFX v10 OpenGL effects (<Name>.glx)
// that `new Effect(GraphicsDevice, bytes)` loads. Usage: MgfxPack <outDir> <file.glsl>...
// Header lines of a source: `//param <float|float2|float3|float4|float4x4|bool|int> <Name>`, `//texture <Name>`,
// `//pass <Name>` (none = one pass). The packer declares `uniform vec4 ps_uniforms_vec4[N]` with one register per
// parameter (4 for a matrix) and `#define <Name>` for each parameter and texture; slot 0 (`Texture`) is SpriteBatch's
// texture; `vFrontColor`/`vTexCoord0` come from SpriteBatch's vertex shader; each pass is compiled with `#define PASS <i>`.
// MGFX layout: MonoGame 3.8.3 Effect.cs reader (see shared/reference/mgfx/MgfxWriter.cs).
using System.Text;

var outDir = args[0];
Directory.CreateDirectory(outDir);
foreach (var src in args.Skip(1))
{
    var text = File.ReadAllText(src);
    var pars = new List<(string Type, string Name)>();
    var textures = new List<string> { "Texture" };
    var passes = new List<string>();
    foreach (var line in text.Split('\n').Select(l => l.Trim()))
    {
        var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (f.Length == 3 && f[0] == "//param") pars.Add((f[1], f[2]));
        else if (f.Length == 2 && f[0] == "//texture") textures.Add(f[1]);
        else if (f.Length == 2 && f[0] == "//pass") passes.Add(f[1]);
    }
    if (passes.Count == 0) passes.Add("P0");

    var head = new StringBuilder("#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n");
    var entries = new List<(int Param, int Offset)>();
    int reg = 0;
    for (int i = 0; i < pars.Count; i++)
    {
        var (type, name) = pars[i];
        var swz = type switch { "float2" => ".xy", "float3" => ".xyz", "float4" => "", "float4x4" => "", _ => ".x" };
        head.Append(type == "float4x4" ? $"#define {name} mat4(ps_uniforms_vec4[{reg}], ps_uniforms_vec4[{reg + 1}], ps_uniforms_vec4[{reg + 2}], ps_uniforms_vec4[{reg + 3}])\n"
                                       : $"#define {name} ps_uniforms_vec4[{reg}]{swz}\n");
        entries.Add((i, reg * 16));
        reg += type == "float4x4" ? 4 : 1;
    }
    if (reg > 0) head.Append($"uniform vec4 ps_uniforms_vec4[{reg}];\n");
    for (int k = 0; k < textures.Count; k++) head.Append($"uniform sampler2D ps_s{k};\n#define {textures[k]} ps_s{k}\n");
    head.Append("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n");

    var body = new MemoryStream();
    var w = new BinaryWriter(body, Encoding.UTF8);
    w.Write(reg > 0 ? 1 : 0);                                     // constant buffers
    if (reg > 0)
    {
        w.Write("ps_uniforms_vec4"); w.Write((ushort)(reg * 16)); w.Write(entries.Count);
        foreach (var (p, off) in entries) { w.Write(p); w.Write((ushort)off); }
    }
    w.Write(passes.Count);                                        // shaders: one pixel shader per pass
    for (int i = 0; i < passes.Count; i++)
    {
        var code = Encoding.ASCII.GetBytes(head + $"#define PASS {i}\n#line 1\n" + text);
        w.Write(false); w.Write(code.Length); w.Write(code);
        w.Write((byte)textures.Count);
        for (int k = 0; k < textures.Count; k++)
        {
            w.Write((byte)0); w.Write((byte)k); w.Write((byte)k); w.Write(false); // 2D sampler, slot k, no sampler state
            w.Write($"ps_s{k}"); w.Write((byte)(pars.Count + k));
        }
        w.Write((byte)(reg > 0 ? 1 : 0)); if (reg > 0) w.Write((byte)0);
        w.Write((byte)0);                                         // no vertex attributes
    }
    w.Write(pars.Count + textures.Count);                         // parameters: values first, then textures
    foreach (var (type, name) in pars)
    {
        var (cls, typ, rows, cols) = type switch
        {
            "float" => (0, 3, 1, 1), "bool" => (0, 1, 1, 1), "int" => (0, 2, 1, 1), "float4x4" => (2, 3, 4, 4),
            _ => (1, 3, 1, type[^1] - '0'),
        };
        w.Write((byte)cls); w.Write((byte)typ); w.Write(name); w.Write(""); w.Write(0);
        w.Write((byte)rows); w.Write((byte)cols); w.Write(0); w.Write(0); w.Write(new byte[rows * cols * 4]);
    }
    foreach (var name in textures)
    {
        w.Write((byte)3); w.Write((byte)7); w.Write(name); w.Write(""); w.Write(0);
        w.Write((byte)0); w.Write((byte)0); w.Write(0); w.Write(0);
    }
    w.Write(1); w.Write("T0"); w.Write(0); w.Write(passes.Count); // one technique
    for (int i = 0; i < passes.Count; i++)
    {
        w.Write(passes[i]); w.Write(0); w.Write(-1); w.Write(i); // keep SpriteBatch's vertex shader
        w.Write(false); w.Write(false); w.Write(false);
    }
    w.Flush();
    var bytes = body.ToArray();
    uint key = 2166136261;                                        // FNV-1a: the per-device effect cache key
    foreach (var b in bytes) key = (key ^ b) * 16777619;
    using var o = new BinaryWriter(File.Create(Path.Combine(outDir, Path.GetFileNameWithoutExtension(src) + ".glx")));
    o.Write("MGFX"u8); o.Write((byte)10); o.Write((byte)0); o.Write((int)key); o.Write(bytes); o.Write("MGFX"u8);
}
