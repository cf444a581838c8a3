/*
 * Contract for a wizard that generates bands and markers into an Inspectra profile. Each kind has
 * a generate call that takes the profile, a config, a current item and an insertion item, and
 * reports through an out parameter how many items it inserted. Each kind also has undo, can-undo
 * and count calls, while ResetUndoHistory is shared by both. Events report changes to the
 * configuration, the bands, the markers and the insert position, which is passed to
 * ChangeInsertPositionHandler as an index.
 */
using System;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.Controls.BMWizard
{
	public delegate void ChangeInsertPositionHandler(int index);

	public interface IInspectraGenerate
	{
		void GenerateBands(InspectraProfileWithMarkersAndBands profile, IConfig config, CInspectraBand currentBand, CInspectraBand insertionBand, out int nbInsertedBands);
		void UndoBands(InspectraProfileWithMarkersAndBands profile, IConfig config);
		bool CanUndoBands(InspectraProfileWithMarkersAndBands profile);
		int GetNumberOfBands();

		void GenerateMarkers(InspectraProfileWithMarkersAndBands profile, IConfig config, CInspectraMarker currentMarker, CInspectraMarker insertionMarker, out int nbInsertedMarkers);
		void UndoMarkers(InspectraProfileWithMarkersAndBands profile, IConfig config);
		bool CanUndoMarkers(InspectraProfileWithMarkersAndBands profile);
		int GetNumberOfMarkers();

		void ResetUndoHistory();

		event EventHandler ConfigurationChanged;
		event EventHandler BandsInProfileChanged;
		event EventHandler MarkersInProfileChanged;
		event ChangeInsertPositionHandler ChangeInsertPosition;
	}

	public interface ISaveToRegistry { void SaveToRegistry(); }
}
