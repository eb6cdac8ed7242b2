using BaseLibrary;

namespace Layout {
	class StateResetter : ProcessorBase {
		/// <summary>
		/// Clears page sizes, name and render flags so no state leaks between labels. Clearing
		/// Loaded means the next label has to re-read its settings.
		/// </summary>
		public void Processing(object absolute) {
			PageLayout.PageLayoutComponent.SetPageIndex(0);
			PageLayout.PageLayoutComponent.SetPageSize(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetLabelSize(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetPrintSize(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetPageName(string.Empty);
			Rendering.RenderState.SetForceRender(false);
			Viewing.ViewState.SetEnabled(false);
			Config.ConfigLoader.SetLoaded(false);
			PreviewState.LabelSettingsHolder.Reset();
		}
	}
}
