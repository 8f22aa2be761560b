/*
 * Builds named particle effects from fixed settings and hands them out by name. GetParticle
 * matches the requested string against a fixed set of names and reads one of the private effect
 * properties. Each property's getter constructs a new ParticleEffect, fills it with one or two
 * configured emitters and their modifier lists, and then sets the effect-wide TextureClipSize
 * string. Nothing is kept between calls, so every lookup yields a fresh effect that the caller
 * alone holds, and no call order is required. A name outside the set yields null.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    /// <summary>
    /// Holds no fields. Every effect is rebuilt from literals inside a property getter, so editing
    /// a getter changes what each later lookup returns, and no result is cached anywhere.
    /// </summary>
    public class Particles
    {
        /// <summary>
        /// Left empty because the class has no state to set up; several instances behave
        /// identically.
        /// </summary>
        public Particles() { }

        /// <summary>
        /// Returns a freshly built effect for a known name, or null. Lookup and construction happen
        /// together: each case reads a property whose getter runs the whole build, so the cost of
        /// creating emitters and modifiers is paid on every call. Two calls with the same name
        /// return two separate objects with equal settings, so a caller that alters the returned
        /// effect never changes later results.
        /// </summary>
        public ParticleEffect GetParticle(string name)
        {
            // A C# switch on a string uses ordinal, case-sensitive equality. "bokeh1", or "Bokeh1"
            // with a trailing space, falls through to the null return; a null name also matches no
            // case and ends there.
            switch (name)
            {
                // Three labels lead to one getter, so "Bokeh1", "Bokeh2" and "Bokeh3" produce
                // identical Bokeh settings, and the result does not reveal which name was asked
                // for.
                case "Bokeh1":
                case "Bokeh2":
                case "Bokeh3":
                    return Bokeh;
                case "Flare1":
                    return Flare1;
                case "Flare2":
                    return Flare2;
                case "Flare3":
                    return Flare3;
                case "Money":
                    return Money;
                case "Cards":
                    return Cards;
                case "Dandelion":
                    return Dandelion;
                case "Feather":
                    return Feather;
                case "Bubble":
                    return Bubble;
                case "Autumn":
                    return Autumn;
                case "Daisy":
                    return Daisy;
                case "RedRose":
                    return RedRose;
                case "PinkRose":
                    return PinkRose;
                case "YellowRose":
                    return YellowRose;
                // The label must match the caller's string exactly; it is spelt "Confeti", as the
                // property is.
                case "Confeti":
                    return Confeti;
                case "Stars":
                    return Stars;
                case "Heart":
                    return Heart;
                // The label keeps the underscore, so "Hearts2" returns null.
                case "Hearts_2":
                    return Hearts_2;
                // Capital F, as in the property name; "Butterfly" returns null.
                case "ButterFly":
                    return ButterFly;
                case "Flower":
                    return Flower;
                case "Man":
                    return Man;
                case "Math_Fx":
                    return Math_Fx;
            }
            // Reached for any unlisted name, including null, so callers must test the result
            // before using it.
            return null;
        }

        /// <summary>
        /// Builds one additively blended line emitter. Its particles carry gravity (0, -300), the
        /// opposite sign to Autumn's (0, 100); their opacity oscillates between 0.3 and 1.0 at
        /// frequency 1.0, and they carry a HueShiftModifier of 500.
        /// </summary>
        ParticleEffect Bokeh
        {
            // Runs on every read, so the three Bokeh names each pay for a full construction.
            get
            {
                // The collection-initializer syntax passes the emitter below to
                // ParticleEffect.Add, so the effect holds exactly this one emitter. The
                // ModifierCollection inside is filled the same way, in the listed order.
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Budget 240, ReleaseQuantity 2 and Term 2.0. Angle -3.1415925f is within
                        // a millionth of -π, and EmitBothWays is true, the same pairing Bubble
                        // uses. ReleaseColour (1.0, 0.7529412, 0.7529412) is (255, 192, 192) on
                        // 8-bit channels, since 0.7529412 is 192/255, with no variation.
                        // ParticleTextureAssetName lists indices 0 to 3, while Handicap
                        // "0,1,2,3,2,3,1" holds 0 once and each of 1, 2 and 3 twice.
                        Name = "Bokeh",
                        Budget = 240,
                        Term = 2.0f,
                        ReleaseQuantity = 2,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 150.0f, Variation = 50.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 0.7529412f, 0.7529412f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 28.0f, Variation = 10.0f },
                        ReleaseRotation = new VariableFloat { Value = 00.0f, Variation = 0.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3",
                        Handicap = "0,1,2,3,2,3,1",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, -300.0f) },
                            new Modifiers.OpacityOscillator {  Frequency = 1.0f, MinimumOpacity = 0.3f, MaximumOpacity = 1.0f },
                            new Modifiers.HueShiftModifier { HueShift = 500.0f }
                        },                                            
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.0f,
                        Length = 50.0f,
                        Angle = -3.1415925f,
                        Rectilinear = false,
                        EmitBothWays = true
                    }
                };
                // The last figure, 4, equals the number of indices in ParticleTextureAssetName,
                // and 4 times 1 covers it. In every effect here the last figure equals the length
                // of the longest index list, and the first two multiply to at least that, so add
                // or remove frames in both places together.
                effect.TextureClipSize = "4x1x4";
                // The caller receives the only reference to this new effect.
                return effect;
            }
        }

        /// <summary>
        /// Builds a single alpha-blended line emitter with 19 frames, gravity (0, 100) and a
        /// rotation modifier. Its speed, rotation, angle and Length match the rose and Daisy
        /// effects; the budget, frame set and scale differ.
        /// </summary>
        ParticleEffect Autumn
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Budget 55*2 evaluates to 110, and gravity 50.0f*2 evaluates to 100.
                        // Handicap has 36 entries drawn from indices 0 to 18, with repeats: 0
                        // appears six times and 3 five times. It is therefore longer than the
                        // 19-index list it refers to, though every entry stays within 0 to 18.
                        // Angle -0.076772034 is about -4.4 degrees if read as radians, and
                        // MinimumTriggerPeriod is 0.05.
                        Name = "Autumn",
                        Budget = 55*2,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f, Variation = 150.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 28.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18",
                        Handicap = "2,4,0,10,3,0,13,6,18,0,3,5,14,0,7,13,3,18,4,0,9,16,3,18,1,13,17,16,7,8,12,11,3,18,17,0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 50.0f*2) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 20 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.05f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = false,
                        EmitBothWays = false
                    }
                };
                // 5 times 4 is 20, one more than the 19 indices listed.
                effect.TextureClipSize = "5x4x19";
                return effect;
            }
        }

        /// <summary>
        /// Shares the Name "Petals" with RedRose, Daisy and YellowRose. The four have identical
        /// speed, opacity, gravity, rotation, angle and Length. They differ in frame count and
        /// TextureClipSize, and Daisy also differs in budget, scale and trigger period.
        /// </summary>
        ParticleEffect PinkRose
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Handicap repeats ParticleTextureAssetName exactly, indices 0 to 9 once
                        // each in order. Budget is 60 and MinimumTriggerPeriod is 0.1.
                        Name = "Petals",
                        Budget = 60,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f, Variation = 150.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 20.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9",
                        Handicap = "0,1,2,3,4,5,6,7,8,9",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 100.0f) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 20 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.1f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = false,
                        EmitBothWays = false
                    }
                };
                // 5 times 2 is 10, equal to the ten frame indices.
                effect.TextureClipSize = "5x2x10";
                return effect;
            }
        }

        /// <summary>
        /// Same emitter settings as PinkRose, but with a 20-frame list.
        /// </summary>
        ParticleEffect RedRose
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Handicap again lists 0 to 19 once each in order, and scale stays at 20
                        // with variation 3.
                        Name = "Petals",
                        Budget = 60,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f, Variation = 150.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 20.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19",
                        Handicap = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 100.0f) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 20 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.1f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = false,
                        EmitBothWays = false
                    }
                };
                // 4 times 5 gives 20, matching the twenty indices.
                effect.TextureClipSize = "4x5x20";
                return effect;
            }
        }


        /// <summary>
        /// Differs from the other "Petals" effects by a tripled budget, a smaller scale of 15, and
        /// a minimum trigger period of 0.025, a quarter of their 0.1.
        /// </summary>
        ParticleEffect Daisy
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Budget 60*3 evaluates to 180. Handicap holds 42 entries in six groups;
                        // each group is 0 to 5 followed by one of 6 to 11. So indices 0 through 5
                        // appear six times each and 6 through 11 once each.
                        Name = "Petals",
                        Budget = 60*3,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f, Variation = 150.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 15.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11",
                        Handicap = "0,1,2,3,4,5,6,0,1,2,3,4,5,7,0,1,2,3,4,5,8,0,1,2,3,4,5,9,0,1,2,3,4,5,10,0,1,2,3,4,5,11",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 100.0f) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 20 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.025f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = false,
                        EmitBothWays = false
                    }
                };
                // 4 times 3 is 12, the number of indices from 0 to 11.
                effect.TextureClipSize = "4x3x12";
                return effect;
            }
        }

        /// <summary>
        /// The "Petals" effect with the fewest frames: six indices.
        /// </summary>
        ParticleEffect YellowRose
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Handicap matches the index list one to one, 0 to 5 in order.
                        Name = "Petals",
                        Budget = 60,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f, Variation = 150.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 20.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5",
                        Handicap = "0,1,2,3,4,5",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 100.0f) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 20 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.1f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = false,
                        EmitBothWays = false
                    }
                };
                // 3 times 2 is 6, the six listed indices.
                effect.TextureClipSize = "3x2x6";
                return effect;
            }
        }

        /// <summary>
        /// Builds one rectangle emitter, the only RectEmitter in this class, with additive blending
        /// and two interpolators. Opacity goes from 0 to 1 at MiddlePosition 0.5 and back to 0;
        /// scale holds at 40 to the middle and ends at 25.
        /// </summary>
        ParticleEffect Flare1
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.RectEmitter
                    {
                        // Budget 350 and ReleaseQuantity 3 with Term 2.0. ReleaseScale is 3 with
                        // variation 2, while the interpolator's InitialScale is 40. Width and
                        // Height are both 80, Rotation is 0 and Frame is false. ReleaseColour (0,
                        // 0.7529412, 0.7529412) is (0, 192, 192) on 8-bit channels, with 0.3
                        // variation per channel.
                        Name = "Flare",
                        Budget = 350,
                        Term = 2.0f,
                        ReleaseQuantity = 3,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 35.0f, Variation = 25.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(0.0f, 0.7529412f, 0.7529412f), Variation = new Vector3(0.3f, 0.3f, 0.3f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 03.0f, Variation = 2.0f },
                        ReleaseRotation = new VariableFloat { Value = 00.0f, Variation = 0.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0",
                        Handicap = "0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.OpacityInterpolatorModifier { InitialOpacity=0.0f, MiddleOpacity=1.0f, MiddlePosition=0.5f, FinalOpacity=0.0f },
                            new Modifiers.ScaleInterpolatorModifier { InitialScale=40.0f, MiddleScale=40.0f, MiddlePosition=0.5f, FinalScale=25.0f },
                        },                        
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.0f,
                        Width = 80.0f,
                        Height = 80.0f,
                        Rotation = 0.0f,
                        Frame = false
                    }
                };
                // A single frame, so one by one covers it.
                effect.TextureClipSize = "1x1x1";
                return effect;
            }
        }

        /// <summary>
        /// Besides Confeti, the only effect here with two emitters. Both are of the base
        /// Emitters.Emitter type, so neither sets a shape such as Length, Width or ConeAngle.
        /// </summary>
        ParticleEffect Flare2
        {
            get
            {                
                // The initializer adds BigFlare first and Flare second, in the listed order.
                var effect = new ParticleEffect
                {
                    new Emitters.Emitter
                    {
                        // BigFlare has Budget 10, Term 0.8 and one particle per release, with
                        // MinimumTriggerPeriod 0.5 and ReleaseSpeed 0. Its scale is a fixed 300,
                        // rotation variation is 3.14 and opacity is 0.5 with variation 0.5. It is
                        // alpha-blended, with a RotationRateModifier running from π/2 to 0. The
                        // second emitter, Flare, has Budget 400, four particles per release,
                        // damping coefficient -20, velocity clamp 2.5 and a scale curve of 2, 36,
                        // then 1, with additive blending. The 0.5019608 in its colour is 128/255.
                        Name = "BigFlare",
                        Budget = 10,
                        Term = 0.8f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 00.0f, Variation = 0.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.25f, 0.25f, 0.25f) },
                        ReleaseOpacity = new VariableFloat { Value = 0.5f, Variation = 0.5f },
                        ReleaseScale = new VariableFloat { Value = 300.0f, Variation = 0.0f },
                        ReleaseRotation = new VariableFloat { Value = 00.0f, Variation = 3.14f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0",
                        Handicap = "0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.OpacityInterpolatorModifier { InitialOpacity=0.0f, MiddleOpacity=1.0f, MiddlePosition=0.5f, FinalOpacity=0.0f },
                            new Modifiers.RotationRateModifier { InitialRate=(float)Math.PI/2, FinalRate=0.0f },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.5f
                    },
                    new Emitters.Emitter
                    {
                        Name = "Flare",
                        Budget = 400,
                        Term = 2.0f,
                        ReleaseQuantity = 4,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 01.0f, Variation = 2.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 0.5019608f, 0.5019608f), Variation = new Vector3(0.25f, 0.25f, 0.25f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 04.0f, Variation = 2.0f },
                        ReleaseRotation = new VariableFloat { Value = 00.0f, Variation = 3.14f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0",
                        Handicap = "0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.DampingModifier { DampingCoefficient=-20.0f },
                            new Modifiers.VelocityClampModifier { MaximumVelocity=2.5f },
                            new Modifiers.ScaleInterpolatorModifier { InitialScale=02.0f, MiddleScale=36.0f, MiddlePosition=0.5f, FinalScale=01.0f },                            
                        },                        
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.0f
                    },
                };
                // One frame serves both emitters, because TextureClipSize is set on the effect
                // rather than on each emitter.
                effect.TextureClipSize = "1x1x1";
                return effect;
            }
        }

        /// <summary>
        /// One base emitter. Its colour, rotation variation and modifier types match Flare2's
        /// second emitter, but it releases one particle at a time, lives four seconds and starts
        /// much larger.
        /// </summary>
        ParticleEffect Flare3
        {
            get
            {
                var effect = new ParticleEffect
                {                    
                    new Emitters.Emitter
                    {
                        // ReleaseSpeed has Value 0 with Variation 50, and ReleaseScale is 96 with
                        // variation 64. The damping coefficient is -130, against Flare2's -20,
                        // with the same velocity clamp of 2.5. The scale curve is 20, then 50 at
                        // MiddlePosition 0.3, then 0, with Budget 250.
                        Name = "Flare",
                        Budget = 250,
                        Term = 4f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation = 50.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 0.5019608f, 0.5019608f), Variation = new Vector3(0.25f, 0.25f, 0.25f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 96.0f, Variation = 64.0f },
                        ReleaseRotation = new VariableFloat { Value = 00.0f, Variation = 3.14f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0",
                        Handicap = "0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.DampingModifier { DampingCoefficient=-130.0f },
                            new Modifiers.VelocityClampModifier { MaximumVelocity=2.5f },
                            new Modifiers.ScaleInterpolatorModifier { InitialScale=20.0f, MiddleScale=50.0f, MiddlePosition=0.3f, FinalScale=00.0f },                            
                        },                        
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.0f
                    }
                };
                // Single frame, one by one.
                effect.TextureClipSize = "1x1x1";
                return effect;
            }
        }

        /// <summary>
        /// A line emitter of 16 frames, alpha-blended, with Length 100, half the 200 used by
        /// Autumn, the roses, Cards and Confeti.
        /// </summary>
        ParticleEffect Money
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Budget 40. ReleaseSpeed 200f*1 evaluates to 200 with variation 150;
                        // scale is 40, gravity 50*2 is 100 and MinimumTriggerPeriod is 0.15.
                        // Handicap has 45 entries: three passes over a fixed order of 15 indices.
                        // The passes differ only in the fourth slot, which holds 8, then 7, then
                        // 6, so index 6 appears four times.
                        Name = "Money",
                        Budget = 40,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 200f*1, Variation = 150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 40.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15",
                        Handicap = "13,5,1,8,10,4,6,15,0,11,12,14,9,3,2,13,5,1,7,10,4,6,15,0,11,12,14,9,3,2,13,5,1,6,10,4,6,15,0,11,12,14,9,3,2",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 50.0f*2) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 20 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.15f,
                        Length = 100.0f,
                        Angle = -0.076772034f,
                        Rectilinear = false,
                        EmitBothWays = false
                    }
                };
                // 4 times 4 is 16, the count of listed indices.
                effect.TextureClipSize = "4x4x16";
                return effect;
            }
        }

        /// <summary>
        /// Like Money, but with Rectilinear true, Length 200, speed 75 with variation 150, scale
        /// 32, opacity without variation, and MaxInvertRate 50 instead of 20.
        /// </summary>
        ParticleEffect Cards
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Handicap has 42 entries: three passes over the same 13 indices,
                        // 3,8,12,10,0,13,14,15,1,6,5,11,7. Each pass ends with a different index:
                        // 2, then 4, then 9. So those three appear once, the other thirteen three
                        // times each, and all sixteen frames are used.
                        Name = "Cards",
                        Budget = 40,
                        Term = 6.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f, Variation = 150.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 32.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15",
                        Handicap = "3,8,12,10,0,13,14,15,1,6,5,11,7,2,3,8,12,10,0,13,14,15,1,6,5,11,7,4,3,8,12,10,0,13,14,15,1,6,5,11,7,9",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 50.0f*2) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 50 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.15f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = true,
                        EmitBothWays = false
                    }
                };
                // 4x4x16, as for Money, covering the sixteen indices.
                effect.TextureClipSize = "4x4x16";
                return effect;
            }
        }

        /// <summary>
        /// One cone emitter with Direction 0 and ConeAngle π/2, a quarter turn. It is
        /// alpha-blended, with gravity (0, -150) and an opacity curve from 0.6 to 0.5 at
        /// MiddlePosition 0.8, ending at 0.
        /// </summary>
        ParticleEffect Dandelion
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Budget 240 and Term 4; MinimumTriggerPeriod 0.015f*1 evaluates to 0.015.
                        // ReleaseSpeed has Value 0 with Variation -150, and ReleaseImpulse is (5,
                        // 10). Colour is 0.75 on each channel without variation, and opacity is
                        // 0.85. RotationRate is -π/2 with MaxInvertRate 30. The *1 factors leave
                        // their values unchanged.
                        Name = "Dandelion",
                        Budget = 240,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f*1, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(0.75f, 0.75f, 0.75f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 0.85f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 32.0f, Variation = 6.0f },
                        ReleaseRotation = new VariableFloat { Value = 19.0f*1, Variation = 1.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6",
                        Handicap = "0,1,2,3,4,5,6",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=30 },
                            new Modifiers.OpacityInterpolatorModifier { InitialOpacity = 0.6f, MiddleOpacity = 0.5f, MiddlePosition = 0.8f, FinalOpacity = 0.0f },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -150.0f) },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.015f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // 4 times 2 is 8, one more than the seven indices listed.
                effect.TextureClipSize = "4x2x7";
                return effect;
            }
        }

        /// <summary>
        /// Same cone layout as Dandelion, but with no opacity curve, budget 80, eight frames, scale
        /// 40 and a MinimumTriggerPeriod of 0.035.
        /// </summary>
        ParticleEffect Feather
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // White colour with no variation and full opacity; Handicap lists 0 to 7
                        // in order.
                        Name = "Feather",
                        Budget = 80,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = Vector3.Zero },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 40.0f, Variation = 2.0f },
                        ReleaseRotation = new VariableFloat { Value = 19.0f*1, Variation = 1.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7",
                        Handicap = "0,1,2,3,4,5,6,7",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=30 },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -150.0f) },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.035f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // 4 times 2 is 8, equal to the index count.
                effect.TextureClipSize = "4x2x8";
                return effect;
            }
        }

        /// <summary>
        /// A line emitter with Screen blending. Besides Bokeh, it is the only emitter to pair
        /// EmitBothWays true with Length 50 and Angle -3.1415925f. Its gravity of (0, -350) is the
        /// strongest in the class.
        /// </summary>
        ParticleEffect Bubble
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // Budget 120, one particle per release, no minimum trigger period, speed
                        // 150 with variation 50, scale 32 with variation 16, and rotation 90 with
                        // variation 90. Colour varies by 0.4 per channel around white.
                        Name = "Bubble",
                        Budget = 120,
                        Term = 2.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 150.0f, Variation = 50.0f},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.4f, 0.4f, 0.4f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 32.0f, Variation = 16.0f },
                        ReleaseRotation = new VariableFloat { Value = 90.0f*1, Variation = 90.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15",
                        Handicap = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15", //Don't randomize the frames please
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, -350.0f) },
                        },
                        BlendMode = EmitterBlendMode.Screen,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.0f,
                        Length = 50.0f,
                        Angle = -3.1415925f,
                        Rectilinear = false,
                        EmitBothWays = true
                    }
                };
                // 4 times 4 is 16, the count of indices.
                effect.TextureClipSize = "4x4x16";
                return effect;
            }
        }

        /// <summary>
        /// The one effect built from two line emitters, added in order: Confeti_Big, with Budget
        /// 10*1 (10) and a 0.35 minimum trigger period, then Confeti_Small, with Budget 240 and
        /// none. Both share speed, gravity, rotation, Length 200, Angle and Rectilinear true.
        /// </summary>
        ParticleEffect Confeti
        {
            get
            {
                // The initializer adds Confeti_Big before Confeti_Small.
                var effect = new ParticleEffect
                {
                    new Emitters.LineEmitter
                    {
                        // The two emitters split the 40 indices. Confeti_Big lists and uses 0 to
                        // 8; Confeti_Small lists all of 0 to 39, but its Handicap holds only 9 to
                        // 39. Their Handicap sets therefore do not overlap. Scales are 40 and 10,
                        // opacity variations 0.2 and 0.3, and colour variations 0.5 and 0.6 per
                        // channel.
                        Name = "Confeti_Big",
                        Budget = 10*1,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f*1, Variation = 150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.5f, 0.5f, 0.5f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.2f },
                        ReleaseScale = new VariableFloat { Value = 40.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8",
                        Handicap = "0,1,2,3,4,5,6,7,8",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 50.0f*2) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 50 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.35f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = true,
                        EmitBothWays = false
                    },
                    new Emitters.LineEmitter
                    {
                        Name = "Confeti_Small",
                        Budget = 240*1,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 75.0f*1, Variation = 150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.6f, 0.6f, 0.6f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.3f },
                        ReleaseScale = new VariableFloat { Value = 10.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 0.0f, Y = 0.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39",
                        Handicap = "9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0f, 50.0f*2) },
                            new Modifiers.RotationModifier {  RotationRate = (float) Math.PI/2.0f, MaxInvertRate = 50 },
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.0f,
                        Length = 200.0f,
                        Angle = -0.076772034f,
                        Rectilinear = true,
                        EmitBothWays = false
                    }
                };
                // The last figure, 40, follows Confeti_Small's full list; 8 times 5 is 40, and
                // this single setting covers both emitters.
                effect.TextureClipSize = "8x5x40";
                return effect;
            }
        }

        /// <summary>
        /// A cone emitter with Screen blending, identical in every setting shown to Hearts_2 except
        /// its Name.
        /// </summary>
        ParticleEffect Stars
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Handicap "0,2,3,1" holds each of the four indices once, in a different
                        // order from the asset list. MaxInvertRate is 3000 and gravity is (0,
                        // -100).
                        Name = "Stars",
                        Budget = 80,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.5f, 0.5f, 0.5f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 20.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0,1,2,3",
                        Handicap = "0,2,3,1",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=3000 },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -100.0f) },
                        },
                        BlendMode = EmitterBlendMode.Screen,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.05f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // 4 times 1 is 4, the four indices.
                effect.TextureClipSize = "4x1x4";
                return effect;
            }
        }

        /// <summary>
        /// A single-frame cone emitter with additive blending, a red base colour and the widest
        /// colour variation in the class.
        /// </summary>
        ParticleEffect Heart
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Term 5.0f/1 evaluates to 5.0, the only Term of 5 here, and ReleaseSpeed
                        // has Value 0 with Variation -200. ReleaseColour is (1, 0, 0) with
                        // variation (0.3, 1.0, 1.0), ReleaseOpacity is 1 with variation 0.7, and
                        // MinimumTriggerPeriod is 0.07.
                        Name = "Heart",
                        Budget = 60,
                        Term = 5.0f/1,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-200.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 0.0f, 0.0f), Variation = new Vector3(0.3f, 1.0f, 1.0f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.7f },
                        ReleaseScale = new VariableFloat { Value = 30.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0",
                        Handicap = "0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=3000 },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -100.0f) },
                        },
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.07f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // One frame, one by one.
                effect.TextureClipSize = "1x1x1";
                return effect;
            }
        }

        /// <summary>
        /// A second name with the same settings as Stars; only the Name string and the case label
        /// that reaches it differ.
        /// </summary>
        ParticleEffect Hearts_2
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Editing this emitter leaves Stars unchanged, since each getter builds
                        // its own objects from its own literals.
                        Name = "Hearts_2",
                        Budget = 80,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.5f, 0.5f, 0.5f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.0f },
                        ReleaseScale = new VariableFloat { Value = 20.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0,1,2,3",
                        Handicap = "0,2,3,1",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=3000 },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -100.0f) },
                        },
                        BlendMode = EmitterBlendMode.Screen,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.05f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // Same 4x1x4 as Stars, matching the four indices.
                effect.TextureClipSize = "4x1x4";
                return effect;
            }
        }

        /// <summary>
        /// A single-frame cone emitter with additive blending. It has the same rotation and gravity
        /// as Stars, plus a HueShiftModifier of 90, against Bokeh's 500.
        /// </summary>
        ParticleEffect ButterFly
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Budget 40, opacity variation 0.5 and scale 30; MinimumTriggerPeriod
                        // 0.1f*1 evaluates to 0.1.
                        Name = "ButterFly",
                        Budget = 40,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.5f, 0.5f, 0.5f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.5f },
                        ReleaseScale = new VariableFloat { Value = 30.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0",
                        Handicap = "0",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=3000 },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -100.0f) },
                            new Modifiers.HueShiftModifier { HueShift = 90f }
                        },
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.1f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // One frame.
                effect.TextureClipSize = "1x1x1";
                return effect;
            }
        }

        /// <summary>
        /// A cone emitter with fourteen frames and additive blending. ReleaseImpulse 5.0f*1 and
        /// 10.0f*1 evaluate to (5, 10), as in every other cone effect.
        /// </summary>
        ParticleEffect Flower
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Budget 100, MinimumTriggerPeriod 0.04, opacity variation 0.5 and scale
                        // 20; Handicap lists 0 to 13 in order.
                        Name = "Flower",
                        Budget = 100,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(1.0f, 1.0f, 1.0f), Variation = new Vector3(0.5f, 0.5f, 0.5f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.5f },
                        ReleaseScale = new VariableFloat { Value = 20.0f, Variation = 3.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f*1, Y = 10.0f*1 },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13",
                        Handicap = "0,1,2,3,4,5,6,7,8,9,10,11,12,13",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=3000 },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -100.0f) },
                        },
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.04f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // 4 times 4 is 16, two more than the fourteen indices.
                effect.TextureClipSize = "4x4x14";
                return effect;
            }
        }

        /// <summary>
        /// A cone emitter with four frames and additive blending. Unlike every other cone effect,
        /// it has a positive RotationRate of π/2; its gravity of -50.0f*5 evaluates to -250.
        /// </summary>
        ParticleEffect Man
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Handicap "0,1,0,1,2,0,1,0,1,3" has ten entries: 0 and 1 appear four
                        // times each, 2 and 3 once. Colour is a fixed 0.75 on each channel with
                        // zero variation, and MaxInvertRate is 500.
                        Name = "Man",
                        Budget = 40,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(0.75f, 0.75f, 0.75f), Variation = new Vector3(0.0f, 0.0f, 0.0f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.1f },
                        ReleaseScale = new VariableFloat { Value = 22.0f, Variation = 5.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f*1, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0,1,2,3",
                        Handicap = "0,1,0,1,2,0,1,0,1,3",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -50.0f*5) },
                            new Modifiers.RotationModifier { RotationRate = (float)Math.PI/2, MaxInvertRate=500 },
                        },
                        BlendMode = EmitterBlendMode.Add,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.1f*1,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // 2 times 2 is 4, equal to the four indices.
                effect.TextureClipSize = "2x2x4";
                return effect;
            }

          }

        /// <summary>
        /// 36 frame indices, second only to Confeti_Small's 40, on an alpha-blended cone emitter.
        /// Its opacity curve runs from 0 up to 0.85 at MiddlePosition 0.3 and back to 0.
        /// </summary>
        ParticleEffect Math_Fx
        {
            get
            {
                var effect = new ParticleEffect
                {
                    new Emitters.ConeEmitter
                    {
                        // Handicap has 41 entries over 0 to 35. Indices 10 through 35 appear once
                        // each in ascending order, interleaved with 0 to 9. Of those, 0, 1, 3, 5
                        // and 6 appear twice and the rest once. Scale is 15 with variation 10, and
                        // colour is 0.75 per channel with 0.5 variation.
                        Name = "Math_Fx",
                        Budget = 80,
                        Term = 4.0f,
                        ReleaseQuantity = 1,
                        Enabled = true,
                        ReleaseSpeed = new VariableFloat { Value = 0.0f, Variation =-150.0f*1},
                        ReleaseColour = new VariableFloat3 { Value = new Vector3(0.75f, 0.75f, 0.75f), Variation = new Vector3(0.5f, 0.5f, 0.5f) },
                        ReleaseOpacity = new VariableFloat { Value = 1.0f, Variation = 0.5f },
                        ReleaseScale = new VariableFloat { Value = 15.0f, Variation = 10.0f },
                        ReleaseRotation = new VariableFloat { Value = 10.0f, Variation = 10.0f },
                        ReleaseImpulse = new Vector2 { X = 5.0f, Y = 10.0f },
                        ParticleTextureAssetName = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35",
                        Handicap = "0,10,11,12,9,13,14,1,15,16,3,17,2,18,6,19,4,20,21,6,22,23,5,24,25,26,7,27,28,29,8,30,31,0,32,33,1,34,3,35,5",
                        Modifiers = new Modifiers.ModifierCollection
                        {
                            new Modifiers.RotationModifier { RotationRate = (float)-Math.PI/2, MaxInvertRate=500 },
                            new Modifiers.OpacityInterpolatorModifier { InitialOpacity=0.0f, MiddleOpacity=0.85f, MiddlePosition=0.3f, FinalOpacity=0.0f },
                            new Modifiers.LinearGravityModifier { Gravity = new Vector2(0, -100) }
                        },
                        BlendMode = EmitterBlendMode.Alpha,
                        TriggerOffset = new Vector2(0.0f, 0.0f),
                        MinimumTriggerPeriod = 0.05f,
                        Direction = 0.0f,
                        ConeAngle = (float) Math.PI/2
                    }
                };
                // 6 times 6 is 36, exactly the index count.
                effect.TextureClipSize = "6x6x36";
                return effect;
            }

          }
    }

}
