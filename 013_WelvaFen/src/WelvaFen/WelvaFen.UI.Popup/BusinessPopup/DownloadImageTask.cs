/*
 * Fetches a bitmap from a URL on a background thread, optionally blurs it, then on the UI thread
 * shows it in the given ImageView or falls back to a first-letter TextView. The short constructor
 * passes no layout or text view, which turns the fallback visibility handling off.
 */
using Android.Graphics;
using Android.OS;
using Android.Widget;
using System;
using Java.Net;
using Android.Text;
using Android.Content;
using Android.Views;

namespace WelvaFen.UI.Popup
{
	public class DownloadImageTask : AsyncTask<string, string, Bitmap>
	{
		private Context m_Context;
		private ImageView m_ImageView;
		private bool m_BlurPicture;
		private RelativeLayout m_ParentRelativeLayout;
		private TextView m_FirstLetterTextView;

		public DownloadImageTask(Context context, ImageView bmImage, bool blurPicture) : this(context, bmImage, blurPicture, null, null) { }

		public DownloadImageTask(Context context, ImageView bmImage, bool blurPicture, RelativeLayout parentRelativeLayout, TextView firstLetterTextView)
		{
			this.m_Context = context;
			this.m_ImageView = bmImage;
			this.m_BlurPicture = blurPicture;
			this.m_ParentRelativeLayout = parentRelativeLayout;
			this.m_FirstLetterTextView = firstLetterTextView;
		}

		/// <summary>
		/// Only the first parameter is used. Any exception from opening, decoding or blurring
		/// returns null, which sends OnPostExecute to the fallback branch.
		/// </summary>
		protected override Bitmap RunInBackground(params string[] @params)
		{
			string url = @params[0];
			Bitmap bitmapPhoto = null;
			try
			{
				bitmapPhoto = BitmapFactory.DecodeStream(new URL(url).OpenStream());
				if (m_BlurPicture)
				{
					// Blurring also runs on the background thread, before the result reaches the
					// UI.
					bitmapPhoto = BlurImages.BlurRenderScript(m_Context, bitmapPhoto, 6);
				}
			}
			catch (Exception ex)
			{
				return null;
			}
			return bitmapPhoto;
		}

		/// <summary>
		/// Runs on the UI thread, so touching the views here is allowed.
		/// </summary>
		protected override void OnPostExecute(Bitmap resultBitmap)
		{
			if (resultBitmap != null)
			{
				m_ImageView.SetImageBitmap(resultBitmap);
                m_ImageView.Visibility = ViewStates.Visible;
				if (m_FirstLetterTextView != null && m_ParentRelativeLayout != null)
				{
					// do not display the first letter textview
					m_FirstLetterTextView.Visibility = ViewStates.Invisible;
					m_ParentRelativeLayout.Visibility = ViewStates.Visible;
				}

				if (m_BlurPicture)
				{
                    m_ImageView.SetBackgroundColor(Android.Graphics.Color.Transparent);
				}
			}
			else
			{
                // With no bitmap the initial is shown only when its text is non-empty; otherwise
                // the parent layout keeps whatever visibility the caller left it in.
                m_ImageView.Visibility = ViewStates.Invisible;
				if (m_FirstLetterTextView != null && m_ParentRelativeLayout != null)
				{
					if (!TextUtils.IsEmpty(m_FirstLetterTextView.Text))
					{
                        m_ImageView.Visibility = ViewStates.Visible;
						m_FirstLetterTextView.Visibility = ViewStates.Visible;
						m_ParentRelativeLayout.Visibility = ViewStates.Visible;
					}
				}
			}
		}
	}
}
