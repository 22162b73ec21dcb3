// Stand-in for the Android host (Mono.Android): views and widgets, kept as plain objects that hold what
// the app sets on them (text, visibility, images), so that the device can print the screen.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Enabled { get; set; } = true;

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> m_Children = new List<View>();

        public ViewGroup(Android.Content.Context context) : base(context) { }

        public int ChildCount { get { return m_Children.Count; } }
        public View GetChildAt(int index) { return m_Children[index]; }
        public virtual void AddView(View child) { m_Children.Add(child); }
        public virtual void RemoveAllViews() { m_Children.Clear(); }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Android.Content.Context context) : base(context) { }
    }

    public class TextView : Android.Views.View
    {
        public enum BufferType
        {
            Normal,
            Spannable,
            Editable,
        }

        public TextView(Android.Content.Context context) : base(context) { }

        public string Text { get; set; }
        public Java.Lang.ICharSequence TextFormatted { get; set; }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            TextFormatted = text;
            Text = text?.ToString();
        }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Android.Content.Context context) : base(context) { }

        /// <summary>What the image shows: a resource id, a uri or a bitmap, as text.</summary>
        public string Image { get; private set; }

        public void SetImageResource(int resId) { Image = "resource:" + resId; }
        public void SetImageURI(Android.Net.Uri uri) { Image = uri?.ToString(); }
    }
}

namespace Android.Text
{
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string m_Text;

        public SpannableString(string text)
        {
            m_Text = text ?? "";
        }

        public List<Tuple<Java.Lang.Object, int, int>> Spans { get; } = new List<Tuple<Java.Lang.Object, int, int>>();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            Spans.Add(Tuple.Create(what, start, end));
        }

        public override string ToString() { return m_Text; }
    }
}

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
    }
}
