/*
 * Scripts two touch gestures in a row for finger id 0 as 109 snapshots. The first is a short drag
 * left along y 522.2 that ends in a release. The second is a long stroke that runs right, bends
 * round on a half-ellipse and runs back left before it is released. LstHold lists the snapshot
 * positions 0 to 108, with -1 entries between them and one unusually long run of -1 entries after
 * 6, which falls between the two gestures. Each getter allocates new arrays on every read, so
 * nothing returned is shared between calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Text on Path: drags Brush Size to its smallest, so that letters fit the path, then draws the path the text follows
    // across the photo.
    public class TextonPathMacro : IMacro
    {
        /// <summary>
        /// The values here are tied one-to-one to LstDemo positions 0 to 108, and 108 is LstDemo's
        /// last index. Inserting or removing a snapshot there would put every later value out of
        /// step with the snapshot at that position unless this array is renumbered. The 109
        /// collections in LstDemo and the highest value here therefore have to be changed together.
        /// </summary>
        public int[] LstHold
        {
            // The values 0 to 108 appear once each, in ascending order. Only two -1 entries follow
            // 1, where the other macros have four. After 6, which is the first gesture's release,
            // a long run of -1 entries comes before 7, the second press. From 7 on, each value is
            // preceded by two -1 entries, and a single -1 ends the array. That long run is the
            // only break in the two-entry spacing.
            get { return new int[] { 0, 1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1, -1, 11, -1, -1, 12, -1, -1, 13, -1, -1, 14, -1, -1, 15, -1, -1, 16, -1, -1, 17, -1, -1, 18, -1, -1, 19, -1, -1, 20, -1, -1, 21, -1, -1, 22, -1, -1, 23, -1, -1, 24, -1, -1, 25, -1, -1, 26, -1, -1, 27, -1, -1, 28, -1, -1, 29, -1, -1, 30, -1, -1, 31, -1, -1, 32, -1, -1, 33, -1, -1, 34, -1, -1, 35, -1, -1, 36, -1, -1, 37, -1, -1, 38, -1, -1, 39, -1, -1, 40, -1, -1, 41, -1, -1, 42, -1, -1, 43, -1, -1, 44, -1, -1, 45, -1, -1, 46, -1, -1, 47, -1, -1, 48, -1, -1, 49, -1, -1, 50, -1, -1, 51, -1, -1, 52, -1, -1, 53, -1, -1, 54, -1, -1, 55, -1, -1, 56, -1, -1, 57, -1, -1, 58, -1, -1, 59, -1, -1, 60, -1, -1, 61, -1, -1, 62, -1, -1, 63, -1, -1, 64, -1, -1, 65, -1, -1, 66, -1, -1, 67, -1, -1, 68, -1, -1, 69, -1, -1, 70, -1, -1, 71, -1, -1, 72, -1, -1, 73, -1, -1, 74, -1, -1, 75, -1, -1, 76, -1, -1, 77, -1, -1, 78, -1, -1, 79, -1, -1, 80, -1, -1, 81, -1, -1, 82, -1, -1, 83, -1, -1, 84, -1, -1, 85, -1, -1, 86, -1, -1, 87, -1, -1, 88, -1, -1, 89, -1, -1, 90, -1, -1, 91, -1, -1, 92, -1, -1, 93, -1, -1, 94, -1, -1, 95, -1, -1, 96, -1, -1, 97, -1, -1, 98, -1, -1, 99, -1, -1, 100, -1, -1, 101, -1, -1, 102, -1, -1, 103, -1, -1, 104, -1, -1, 105, -1, -1, 106, -1, -1, 107, -1, -1, 108, -1 }; }
        }

        /// <summary>
        /// Entry 0 holds no touches. Entries 1 to 6 form the first gesture. It presses at (47.4,
        /// 522.2) and moves left four times, by about 10.1 px each time, through 37.3, 27.2 and
        /// 17.2 to x 7.1, which is 40.3 px in all. Entry 6 then releases at (7.1, 522.2), naming
        /// Moved at the same point as its previous state. Entries 1 and 7 are the only presses, and
        /// they use the three-argument constructor, which carries no previous state or position.
        /// </summary>
        public TouchCollection[] LstDemo
        {
            // Entries 7 to 43 start the second gesture. It presses at (20, 130) and makes 36 moves
            // right along y 130 up to (300, 130). That is 280 px in 36 steps of about 7.78 px, so
            // the listed x values are rounded to one decimal, for example 27.8, 35.6, 43.3. Every
            // Moved entry copies the previous entry's state and position as its own previous
            // values, so this chain has to be kept in step when a point is changed.
            get
            {
                // Entries 44 to 71 are 28 points that bend from (300, 130) to (300, 300) on half
                // an ellipse centred at (300, 215), with half-width 17 and half-height 85. They
                // are widest at (317, 215). For example, (309, 143) gives (9/17)² + (72/85)²,
                // which is about 0.28 + 0.72 = 1. Entries 72 to 107 then run back left in 36 steps
                // of about 7.78 px to (20, 300). Entry 108 releases at that point.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(47.4f, 522.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(37.3f, 522.2f), TouchLocationState.Pressed, new Vector2(47.4f, 522.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(27.2f, 522.2f), TouchLocationState.Moved, new Vector2(37.3f, 522.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(17.2f, 522.2f), TouchLocationState.Moved, new Vector2(27.2f, 522.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(7.1f, 522.2f), TouchLocationState.Moved, new Vector2(17.2f, 522.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(7.1f, 522.2f), TouchLocationState.Moved, new Vector2(7.1f, 522.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(20f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(27.8f, 130f), TouchLocationState.Pressed, new Vector2(20f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(35.6f, 130f), TouchLocationState.Moved, new Vector2(27.8f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(43.3f, 130f), TouchLocationState.Moved, new Vector2(35.6f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(51.1f, 130f), TouchLocationState.Moved, new Vector2(43.3f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(58.9f, 130f), TouchLocationState.Moved, new Vector2(51.1f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(66.7f, 130f), TouchLocationState.Moved, new Vector2(58.9f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(74.4f, 130f), TouchLocationState.Moved, new Vector2(66.7f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(82.2f, 130f), TouchLocationState.Moved, new Vector2(74.4f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(90f, 130f), TouchLocationState.Moved, new Vector2(82.2f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(97.8f, 130f), TouchLocationState.Moved, new Vector2(90f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(105.6f, 130f), TouchLocationState.Moved, new Vector2(97.8f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(113.3f, 130f), TouchLocationState.Moved, new Vector2(105.6f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(121.1f, 130f), TouchLocationState.Moved, new Vector2(113.3f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(128.9f, 130f), TouchLocationState.Moved, new Vector2(121.1f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(136.7f, 130f), TouchLocationState.Moved, new Vector2(128.9f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(144.4f, 130f), TouchLocationState.Moved, new Vector2(136.7f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(152.2f, 130f), TouchLocationState.Moved, new Vector2(144.4f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 130f), TouchLocationState.Moved, new Vector2(152.2f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(167.8f, 130f), TouchLocationState.Moved, new Vector2(160f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175.6f, 130f), TouchLocationState.Moved, new Vector2(167.8f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(183.3f, 130f), TouchLocationState.Moved, new Vector2(175.6f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(191.1f, 130f), TouchLocationState.Moved, new Vector2(183.3f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(198.9f, 130f), TouchLocationState.Moved, new Vector2(191.1f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(206.7f, 130f), TouchLocationState.Moved, new Vector2(198.9f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(214.4f, 130f), TouchLocationState.Moved, new Vector2(206.7f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(222.2f, 130f), TouchLocationState.Moved, new Vector2(214.4f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(230f, 130f), TouchLocationState.Moved, new Vector2(222.2f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(237.8f, 130f), TouchLocationState.Moved, new Vector2(230f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(245.6f, 130f), TouchLocationState.Moved, new Vector2(237.8f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(253.3f, 130f), TouchLocationState.Moved, new Vector2(245.6f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(261.1f, 130f), TouchLocationState.Moved, new Vector2(253.3f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(268.9f, 130f), TouchLocationState.Moved, new Vector2(261.1f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(276.7f, 130f), TouchLocationState.Moved, new Vector2(268.9f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(284.4f, 130f), TouchLocationState.Moved, new Vector2(276.7f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(292.2f, 130f), TouchLocationState.Moved, new Vector2(284.4f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(300f, 130f), TouchLocationState.Moved, new Vector2(292.2f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(301.9f, 130.5f), TouchLocationState.Moved, new Vector2(300f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(303.8f, 132.1f), TouchLocationState.Moved, new Vector2(301.9f, 130.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(305.6f, 134.8f), TouchLocationState.Moved, new Vector2(303.8f, 132.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(307.4f, 138.4f), TouchLocationState.Moved, new Vector2(305.6f, 134.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(309f, 143f), TouchLocationState.Moved, new Vector2(307.4f, 138.4f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(310.6f, 148.5f), TouchLocationState.Moved, new Vector2(309f, 143f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(312f, 154.9f), TouchLocationState.Moved, new Vector2(310.6f, 148.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(313.3f, 162f), TouchLocationState.Moved, new Vector2(312f, 154.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(314.4f, 169.8f), TouchLocationState.Moved, new Vector2(313.3f, 162f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(315.3f, 178.1f), TouchLocationState.Moved, new Vector2(314.4f, 169.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(316f, 186.9f), TouchLocationState.Moved, new Vector2(315.3f, 178.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(316.6f, 196.1f), TouchLocationState.Moved, new Vector2(316f, 186.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(316.9f, 205.5f), TouchLocationState.Moved, new Vector2(316.6f, 196.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(317f, 215f), TouchLocationState.Moved, new Vector2(316.9f, 205.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(316.9f, 224.5f), TouchLocationState.Moved, new Vector2(317f, 215f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(316.6f, 233.9f), TouchLocationState.Moved, new Vector2(316.9f, 224.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(316f, 243.1f), TouchLocationState.Moved, new Vector2(316.6f, 233.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(315.3f, 251.9f), TouchLocationState.Moved, new Vector2(316f, 243.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(314.4f, 260.2f), TouchLocationState.Moved, new Vector2(315.3f, 251.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(313.3f, 268f), TouchLocationState.Moved, new Vector2(314.4f, 260.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(312f, 275.1f), TouchLocationState.Moved, new Vector2(313.3f, 268f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(310.6f, 281.5f), TouchLocationState.Moved, new Vector2(312f, 275.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(309f, 287f), TouchLocationState.Moved, new Vector2(310.6f, 281.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(307.4f, 291.6f), TouchLocationState.Moved, new Vector2(309f, 287f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(305.6f, 295.2f), TouchLocationState.Moved, new Vector2(307.4f, 291.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(303.8f, 297.9f), TouchLocationState.Moved, new Vector2(305.6f, 295.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(301.9f, 299.5f), TouchLocationState.Moved, new Vector2(303.8f, 297.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(300f, 300f), TouchLocationState.Moved, new Vector2(301.9f, 299.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(292.2f, 300f), TouchLocationState.Moved, new Vector2(300f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(284.4f, 300f), TouchLocationState.Moved, new Vector2(292.2f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(276.7f, 300f), TouchLocationState.Moved, new Vector2(284.4f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(268.9f, 300f), TouchLocationState.Moved, new Vector2(276.7f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(261.1f, 300f), TouchLocationState.Moved, new Vector2(268.9f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(253.3f, 300f), TouchLocationState.Moved, new Vector2(261.1f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(245.6f, 300f), TouchLocationState.Moved, new Vector2(253.3f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(237.8f, 300f), TouchLocationState.Moved, new Vector2(245.6f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(230f, 300f), TouchLocationState.Moved, new Vector2(237.8f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(222.2f, 300f), TouchLocationState.Moved, new Vector2(230f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(214.4f, 300f), TouchLocationState.Moved, new Vector2(222.2f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(206.7f, 300f), TouchLocationState.Moved, new Vector2(214.4f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(198.9f, 300f), TouchLocationState.Moved, new Vector2(206.7f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(191.1f, 300f), TouchLocationState.Moved, new Vector2(198.9f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(183.3f, 300f), TouchLocationState.Moved, new Vector2(191.1f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175.6f, 300f), TouchLocationState.Moved, new Vector2(183.3f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(167.8f, 300f), TouchLocationState.Moved, new Vector2(175.6f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 300f), TouchLocationState.Moved, new Vector2(167.8f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(152.2f, 300f), TouchLocationState.Moved, new Vector2(160f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(144.4f, 300f), TouchLocationState.Moved, new Vector2(152.2f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(136.7f, 300f), TouchLocationState.Moved, new Vector2(144.4f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(128.9f, 300f), TouchLocationState.Moved, new Vector2(136.7f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(121.1f, 300f), TouchLocationState.Moved, new Vector2(128.9f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(113.3f, 300f), TouchLocationState.Moved, new Vector2(121.1f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(105.6f, 300f), TouchLocationState.Moved, new Vector2(113.3f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(97.8f, 300f), TouchLocationState.Moved, new Vector2(105.6f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(90f, 300f), TouchLocationState.Moved, new Vector2(97.8f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(82.2f, 300f), TouchLocationState.Moved, new Vector2(90f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(74.4f, 300f), TouchLocationState.Moved, new Vector2(82.2f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(66.7f, 300f), TouchLocationState.Moved, new Vector2(74.4f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(58.9f, 300f), TouchLocationState.Moved, new Vector2(66.7f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(51.1f, 300f), TouchLocationState.Moved, new Vector2(58.9f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(43.3f, 300f), TouchLocationState.Moved, new Vector2(51.1f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(35.6f, 300f), TouchLocationState.Moved, new Vector2(43.3f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(27.8f, 300f), TouchLocationState.Moved, new Vector2(35.6f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(20f, 300f), TouchLocationState.Moved, new Vector2(27.8f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(20f, 300f), TouchLocationState.Moved, new Vector2(20f, 300f)) })
                };
            }
        }
    }
}
