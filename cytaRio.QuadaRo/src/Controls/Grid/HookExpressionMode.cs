namespace cytaRio.QuadaRo.Controls.Grid
{
	/// <summary>
	/// Chooses how expression editing helps the user, including loading popups asynchronously.
	/// </summary>
	public enum HookExpressionMode
	{
		TypeSupport,
		Popup,
		AsynchrPopupLoading,
		// The type-support tooltip (HideIt hides it like TypeSupport).
		TooltipSupport = TypeSupport,
	}
}
