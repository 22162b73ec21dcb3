namespace WelvaFen.UI
{
    /*
    +------------------------------------------------------------------------------
    | ITitleProvider interface.
    +------------------------------------------------------------------------------
    */
    /// <summary>
	/// ITitleProvider is for the indicators that also provide the
	/// page titles.
	/// </summary>
	public interface ITitleProvider
	{
		/// <summary>
		/// Get the title that is to be displayed for the specified page.
		/// </summary>
		/// <param name="position">The page position of the title to get.</param>
		/// <returns>The title at the specified page position.</returns>
		string GetTitle(int position);
	}
}
