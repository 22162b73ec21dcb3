using Android.Support.V4.View;

namespace WelvaFen.UI
{
    /// <summary>
	/// Basic interface for ViewPager indicators.
	/// </summary>
	public interface IPageIndicator : ViewPager.IOnPageChangeListener
	{
		/// <summary>
		/// Bind the indicator to a ViewPager.
		/// </summary>
		/// <param name="view">The <see cref="Android.Support.V4.View.ViewPager">ViewPager</see> to bind the indicator to.</param>
		void SetViewPager(ViewPager view);
		
		/// <summary>
		/// Bind the indicator to a <see cref="Android.Support.V4.View.ViewPager">ViewPager</see>.
		/// </summary>
		/// <param name="view">The <see cref="Android.Support.V4.View.ViewPager">ViewPager</see> to bind the indicator to.</param>
		/// <param name="initialPosition">The initial <see cref="Android.Support.V4.View.ViewPager">ViewPager</see> position.</param>
		void SetViewPager(ViewPager view, int initialPosition);
		
		/// <summary>
		/// Set the current page of both the <see cref="Android.Support.V4.View.ViewPager">ViewPager</see> and indicator.
		/// </summary>
		/// <param name="item">The new current page.</param>
		void SetCurrentItem(int item);
		
		/// <summary>
		/// Explicitly set the <see cref="ViewPager.IOnPageChangeListener">IOnPageChangeListener</see> to use.
		/// </summary>
		/// <param name="listener">The <see cref="ViewPager.IOnPageChangeListener">IOnPageChangeListener</see> to use.</param>
		void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
		
		/// <summary>
		/// Notify the indicator that the DataSet has changed.
		/// </summary>
		void NotifyDataSetChanged();
    }
}
