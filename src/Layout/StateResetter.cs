using BaseLibrary;

namespace Layout {
	class StateResetter : ProcessorBase {
		/// <summary>
		/// Clears the font cell sizes, font name and render flags so no state leaks between labels. Clearing
		/// Loaded means the next label has to re-read its settings.
		/// </summary>
		public void Processing(object state) {
			PageLayout.PageLayoutComponent.SetRotation(0);
			PageLayout.PageLayoutComponent.SetCellSize(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetRequestedSize(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetScale(System.Drawing.SizeF.Empty);
			PageLayout.PageLayoutComponent.SetFontName(string.Empty);
			global::RenderState.SetForceRender(false);
			App.Jobs.Status.ViewState.SetReady(false);
			Config.ConfigLoader.SetLoaded(false);
			CursorPlacement.LabelSettingsHolder.ResetLocation();
		}
	}
}
