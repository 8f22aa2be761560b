/*
 * Adapter that shows a string array in a list using the built-in single-line item layout. It
 * highlights the selected row and shows font file names in their own typeface.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace FaceArt.Shared
{
    public class ListViewModel : BaseAdapter<string>
    {
        string[] items;
        Activity context;
        readonly string FontPath = "Content/AndroidFonts/";
        float Scale;
        int selectedIndex;
        readonly Color SelectedColor = Color.Argb(255, 187, 206, 236);
        readonly Color TextColor = Color.Argb(255, 50, 50, 50);
        /// <summary>
        /// itemScale sets the row height in pixels: each row is 30 times this value.
        /// </summary>
        public ListViewModel(Activity context, string[] items, float itemScale) : base()
        {
            this.context = context;
            this.items = items;
            Scale = itemScale;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override string this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Length; }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            // Setting the index redraws the list so that the highlight moves to the new row.
            set
            {
                selectedIndex = value;
                NotifyDataSetChanged();
            }
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // re-use an existing view, if one is available
            if (view == null) // otherwise create a new one
                view = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);


            var textView = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            textView.SetMinHeight(0);
            textView.SetMinimumHeight(0);
            // The minimum heights are cleared first so that the fixed height set from the scale is
            // kept.
            textView.SetHeight((int)(30 * Scale));
            textView.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
            textView.SetTextColor(TextColor);

            string v = items[position];
          

            // A name ending in ttf is a font asset. Its label drops the extension and turns
            // underscores into spaces, so My_Font.ttf shows as My Font, set in the typeface loaded
            // from the fonts folder. Any other name is shown as is, with a system typeface created
            // from that family name.
            if (v.EndsWith("ttf")){
                textView.Text = v.Replace(".ttf", "").Replace("_"," ");
                textView.SetTypeface(Typeface.CreateFromAsset(context.Assets, FontPath + v), TypefaceStyle.Normal);
            }
            else{


                textView.Text = v;
                textView.SetTypeface(Typeface.Create(v, TypefaceStyle.Normal), TypefaceStyle.Normal);
            }

            // The background is always set, whether selected or transparent, so a reused view does
            // not keep the highlight of the row it showed before.
            if (SelectedIndex == position)
            {
                textView.SetBackgroundColor(SelectedColor);
            }
            else
            {
                textView.SetBackgroundColor(Color.Transparent);
            }

            return view;
        }
    }
}
