/*
 * Loads the localized header and tooltip strings for the project menu once per process, before any
 * menu is built. A static constructor creates one ResourceManager for the ProjectMenu type. It
 * fills each static field with the resource string whose key is that field's own name. The
 * instance constructor in the other part of this class can therefore read finished strings when it
 * assigns menu headers. The strings are shared by every ProjectMenu instance and are read only
 * here, so a later change of UI culture does not affect them.
 */
namespace RenreNex.UI.Projects
{
	partial class ProjectMenu
	{
		/// <summary>
		/// Each field name is also its resource key, through nameof below. Renaming a field without
		/// renaming the matching resource entry makes its lookup miss. The fields come in pairs, a
		/// Text and a ToolTipText for each entry. A field stays null for any key the resources
		/// lack, because ResourceManager.GetString returns null for a missing name. Every header
		/// assigned when the menu is built comes from one of the Text fields.
		/// </summary>
		private static string   fileText,
								fileToolTipText,
								editText,
								editToolTipText,
								viewText,
								viewToolTipText,
								windowText,
								windowToolTipText,
								helpText,
								helpToolTipText,
								newText,
								newToolTipText,
								newModelText,
								newModelToolTipText,
								newDiagramText,
								newDiagramToolTipText,
								openText,
								openToolTipText,
								saveAllText,
								saveAllToolTipText,
								saveAsText,
								saveAsToolTipText,
								exportText,
								exportToolTipText,
								undoText,
								undoToolTipText,
								redoText,
								redoToolTipText,
								cutText,
								cutToolTipText,
								copyText,
								copyToolTipText,
								pasteText,
								pasteToolTipText,
								deleteText,
								deleteToolTipText,
								selectAllText,
								selectAllToolTipText,
								zoomOutText,
								zoomOutToolTipText,
								zoomInText,
								zoomInToolTipText,
								topicText,
								topicToolTipText,
								feedbackText,
								feedbackToolTipText,
								equationEditorText,
								equationEditorToolTipText,
								plotEditorText,
								plotEditorToolTipText,
								subdomainEditorText,
								subdomainEditorToolTipText,
								registerText,
								registerToolTipText,
								aboutText,
								aboutToolTipText,
								simulationText,
								simulationToolTipText,
								startText,
								startToolTipText,
								stopText,
								stopToolTipText,
								publishText,
								publishToolTipText,
								generateText,
								generateToolTipText,
								describeText,
								describeToolTipText,
								exportDataText,
								exportDataToolTipText,
								copyDataText,
								copyDataToolTipText,
								resetSimulationText,
								resetSimulationToolTipText,
								parameterText,
								parameterToolTipText,
								exportApplicationText,
								exportApplicationToolTipText,
								subdomainSpecsText,
								subdomainSpecsToolTipText;

		/// <summary>
		/// Runs once, before the first ProjectMenu is created or any static member is used, so
		/// CreateFileMenu and the other builders see these values already set. An exception thrown
		/// here, for example when no resource set for the type can be found at all, surfaces as a
		/// TypeInitializationException. The type then stays unusable for the rest of the process.
		/// </summary>
		static ProjectMenu()
		{
			// The manager looks for resources named after the type's full name in the type's
			// assembly, using satellite assemblies for other cultures. Each GetString call below
			// resolves against the current UI culture and falls back to the neutral resources.
			global::System.Resources.ResourceManager
				resources
					= new global::System.Resources.ResourceManager(typeof(ProjectMenu));

			// For example, nameof(fileText) is the literal "fileText", so the File header comes
			// from the entry with exactly that key. The same pattern repeats for every field
			// below.
			fileText
				= resources.GetString(nameof(fileText));

			fileToolTipText
				= resources.GetString(nameof(fileToolTipText));

			editText
				= resources.GetString(nameof(editText));

			editToolTipText
				= resources.GetString(nameof(editToolTipText));

			viewText
				= resources.GetString(nameof(viewText));

			viewToolTipText
				= resources.GetString(nameof(viewToolTipText));

			windowText
				= resources.GetString(nameof(windowText));

			windowToolTipText
				= resources.GetString(nameof(windowToolTipText));

			helpText
				= resources.GetString(nameof(helpText));

			helpToolTipText
				= resources.GetString(nameof(helpToolTipText));

			newText
				= resources.GetString(nameof(newText));

			newToolTipText
				= resources.GetString(nameof(newToolTipText));

			newModelText
				= resources.GetString(nameof(newModelText));

			newModelToolTipText
				= resources.GetString(nameof(newModelToolTipText));

			newDiagramText
				= resources.GetString(nameof(newDiagramText));

			newDiagramToolTipText
				= resources.GetString(nameof(newDiagramToolTipText));

			openText
				= resources.GetString(nameof(openText));

			openToolTipText
				= resources.GetString(nameof(openToolTipText));

			saveAllText
				= resources.GetString(nameof(saveAllText));

			saveAllToolTipText
				= resources.GetString(nameof(saveAllToolTipText));

			saveAsText
				= resources.GetString(nameof(saveAsText));

			saveAsToolTipText
				= resources.GetString(nameof(saveAsToolTipText));

			exportText
				= resources.GetString(nameof(exportText));

			exportToolTipText
				= resources.GetString(nameof(exportToolTipText));

			undoText
				= resources.GetString(nameof(undoText));

			undoToolTipText
				= resources.GetString(nameof(undoToolTipText));

			redoText
				= resources.GetString(nameof(redoText));

			redoToolTipText
				= resources.GetString(nameof(redoToolTipText));

			cutText
				= resources.GetString(nameof(cutText));

			cutToolTipText
				= resources.GetString(nameof(cutToolTipText));

			copyText
				= resources.GetString(nameof(copyText));

			copyToolTipText
				= resources.GetString(nameof(copyToolTipText));

			pasteText
				= resources.GetString(nameof(pasteText));

			pasteToolTipText
				= resources.GetString(nameof(pasteToolTipText));

			deleteText
				= resources.GetString(nameof(deleteText));

			deleteToolTipText
				= resources.GetString(nameof(deleteToolTipText));

			selectAllText
				= resources.GetString(nameof(selectAllText));

			selectAllToolTipText
				= resources.GetString(nameof(selectAllToolTipText));

			zoomOutText
				= resources.GetString(nameof(zoomOutText));

			zoomOutToolTipText
				= resources.GetString(nameof(zoomOutToolTipText));

			zoomInText
				= resources.GetString(nameof(zoomInText));

			zoomInToolTipText
				= resources.GetString(nameof(zoomInToolTipText));

			topicText
				= resources.GetString(nameof(topicText));

			topicToolTipText
				= resources.GetString(nameof(topicToolTipText));

			feedbackText
				= resources.GetString(nameof(feedbackText));

			feedbackToolTipText
				= resources.GetString(nameof(feedbackToolTipText));

			equationEditorText
				= resources.GetString(nameof(equationEditorText));

			equationEditorToolTipText
				= resources.GetString(nameof(equationEditorToolTipText));

			plotEditorText
				= resources.GetString(nameof(plotEditorText));

			plotEditorToolTipText
				= resources.GetString(nameof(plotEditorToolTipText));

			subdomainEditorText
				= resources.GetString(nameof(subdomainEditorText));

			subdomainEditorToolTipText
				= resources.GetString(nameof(subdomainEditorToolTipText));

			registerText
				= resources.GetString(nameof(registerText));

			registerToolTipText
				= resources.GetString(nameof(registerToolTipText));

			aboutText
				= resources.GetString(nameof(aboutText));

			aboutToolTipText
				= resources.GetString(nameof(aboutToolTipText));

			simulationText
				= resources.GetString(nameof(simulationText));

			simulationToolTipText
				= resources.GetString(nameof(simulationToolTipText));

			startText
				= resources.GetString(nameof(startText));

			startToolTipText
				= resources.GetString(nameof(startToolTipText));

			stopText
				= resources.GetString(nameof(stopText));

			stopToolTipText
				= resources.GetString(nameof(stopToolTipText));

			publishText
				= resources.GetString(nameof(publishText));

			publishToolTipText
				= resources.GetString(nameof(publishToolTipText));

			generateText
				= resources.GetString(nameof(generateText));

			generateToolTipText
				= resources.GetString(nameof(generateToolTipText));

			describeText
				= resources.GetString(nameof(describeText));

			describeToolTipText
				= resources.GetString(nameof(describeToolTipText));

			exportDataText
				= resources.GetString(nameof(exportDataText));

			exportDataToolTipText
				= resources.GetString(nameof(exportDataToolTipText));

			copyDataText
				= resources.GetString(nameof(copyDataText));

			copyDataToolTipText
				= resources.GetString(nameof(copyDataToolTipText));

			resetSimulationText
				= resources.GetString(nameof(resetSimulationText));

			resetSimulationToolTipText
				= resources.GetString(nameof(resetSimulationToolTipText));

			parameterText
				= resources.GetString(nameof(parameterText));

			parameterToolTipText
				= resources.GetString(nameof(parameterToolTipText));

			exportApplicationText
				= resources.GetString(nameof(exportApplicationText));

			exportApplicationToolTipText
				= resources.GetString(nameof(exportApplicationToolTipText));

			subdomainSpecsText
				= resources.GetString(nameof(subdomainSpecsText));

			// The assignments are independent of each other, so their order does not matter. A new
			// string needs a field above, a line here and an entry in the resources.
			subdomainSpecsToolTipText
				= resources.GetString(nameof(subdomainSpecsToolTipText));
		}
	}
}
