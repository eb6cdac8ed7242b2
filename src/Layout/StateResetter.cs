using BaseLibrary;

namespace Layout {
	class StateResetter : ProcessorBase {
		/// <summary>
		/// Clears page sizes, name and render flags so no state leaks between labels. Clearing
		/// Loaded means the next label has to re-read its settings.
		/// </summary>
		public void Processing(object absolute) {
			PageLayout.PageLayoutComponent.SetRotation(0);
			PageLayout.PageLayoutComponent.SetPageSize(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetTranslation(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetScale(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetPageSizeName(string.Empty);
			global::RenderState.SetForceRender(false);
			App.Jobs.Status.ViewState.SetReady(false);
			Config.ConfigLoader.SetLoaded(false);
			CursorPlacement.LabelSettingsHolder.ResetLocation();
		}
	}
}
