// Stand-in for Mono.Android's Android.Opengl.GLES20 (the calls the GPU check makes): asked of the OpenGL context the
// game window runs on (the system's libGL, the one MonoGame DesktopGL draws with). Called on the game's thread.
using System;
using System.Runtime.InteropServices;

namespace Android.Opengl
{
	public static class GLES20
	{
		public const int GlMaxTextureSize = 0x0D33;
		public const int GlVendor = 0x1F00;
		public const int GlRenderer = 0x1F01;

		[DllImport("libGL.so.1", EntryPoint = "glGetString")]
		static extern IntPtr glGetString(int name);

		[DllImport("libGL.so.1", EntryPoint = "glGetIntegerv")]
		static extern void glGetIntegerv(int pname, int[] data);

		public static string GlGetString(int name)
		{
			return Marshal.PtrToStringAnsi(glGetString(name));
		}

		public static void GlGetIntegerv(int pname, int[] @params, int offset)
		{
			var value = new int[4];
			glGetIntegerv(pname, value);
			@params[offset] = value[0];
		}
	}
}
