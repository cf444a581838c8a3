/*
 * Owns the spectrum view's zones: vertical zones in yZones, and delta zones in xZones, which also
 * hold the per-band zones of inspectra curves. Settings flow both ways. CreateSettings collects
 * each zone's SettingsClone, and ApplySettings reconciles the lists against a settings object by
 * Id, updating, disposing or creating zones. UpdateBandZones rebuilds band zones from each
 * inspectra curve's band metadata and feeds the result back through ApplySettings. The enable and
 * disable methods edit zone settings before calling it. Time steps, buffer resets and disposal are
 * passed on to every zone, y list first.
 */
using qualelia.Client.View;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace qualelia.View.FFT
{
    public class ZoneManager
    {
        #region constructor & destructor
        public ZoneManager( Manager manager )
        {
            this.manager = manager;

            yZones = new List<IZone>();
            xZones = new List<IZone>();
        }

        /// <summary>
        /// Disposes every zone with the given provider; both lists keep their entries afterwards.
        /// </summary>
        public void Dispose( Utility.DelayProvider provider )
        {
            foreach( IZone z in yZones )
            {
                z.Dispose( provider );
            }
            foreach( IZone z in xZones )
            {
                z.Dispose( provider );
            }
        }
        #endregion

        #region zone stuff
        /// <summary>
        /// Vertical zones; CreateSettings casts their settings to VerticalZoneSettings.
        /// </summary>
        private readonly List<IZone> yZones;
        /// <summary>
        /// Delta zones, band zones included. Several methods read every entry as a DeltaZone.
        /// </summary>
        private readonly List<IZone> xZones;
        private readonly Manager manager;

        /// <summary>
        /// Collects each zone's SettingsClone in list order, y zones into ySettings and x zones
        /// into xSettings. The casts expect yZones to yield VerticalZoneSettings and xZones to
        /// yield DeltaZoneSettings.
        /// </summary>
        public ZoneManagerSettings CreateSettings()
        {
            ZoneManagerSettings settings = new ZoneManagerSettings();
            foreach( IZone iz in yZones )
            {
                settings.ySettings.Add( (VerticalZoneSettings)iz.SettingsClone() );
            }
            foreach( IZone iz in xZones )
            {
                settings.xSettings.Add( (DeltaZoneSettings)iz.SettingsClone() );
            }
            return settings;
        }

        public void SaveToXml( XmlWriter xmlOut )
        {
            ZoneManagerSettings settings = CreateSettings();
            settings.SaveToXml( xmlOut );
        }

        /// <summary>
        /// On an offline host, the current settings are snapshotted first. After applying,
        /// clearAllDataOffline is set when a zone count changed or any zone's settings fail
        /// EqualsNotOverride against the snapshot at the same position.
        /// managerUpdatedObject.ZoneManager is set in every case.
        /// </summary>
        public void ApplySettings( ZoneManagerSettings settings,
            Utility.DelayProvider provider, SettingsActions actions,
            ManagerUpdatedObject managerUpdatedObject )
        {
            List<IZoneSettings> xOld = null;
            List<IZoneSettings> yOld = null;

            if (manager.View.OfflineHost)
            {
                xOld = new List<IZoneSettings>();
                yOld = new List<IZoneSettings>();
                foreach (IZone iz in xZones)
                {
                    xOld.Add(iz.SettingsClone());
                }
                foreach (IZone iz in yZones)
                {
                    yOld.Add(iz.SettingsClone());
                }
            }

            // A List<VerticalZoneSettings> cannot be passed as a List<IZoneSettings>, so each
            // typed list is copied into a new base-typed list first.
            List<IZoneSettings> settingsList = new List<IZoneSettings>( settings.ySettings.Count );
            settings.ySettings.ForEach( zs => settingsList.Add( zs ) );
            ApplySettings( yZones, settingsList, provider );
            settingsList = new List<IZoneSettings>( settings.xSettings.Count );
            settings.xSettings.ForEach( dzs => settingsList.Add( dzs ) );
            ApplySettings( xZones, settingsList, provider );

            if (manager.View.OfflineHost)
            {
                bool equal = xZones.Count == xOld.Count && yZones.Count == yOld.Count;
                if (equal)
                {
                    for (int i = 0; i < xZones.Count; ++i)
                    {
                        if (!xZones[i].SettingsClone().EqualsNotOverride(xOld[i]))
                        {
                            equal = false;
                            break;
                        }
                    }
                    if (equal)
                    {
                        for (int i = 0; i < yZones.Count; ++i)
                        {
                            if (!yZones[i].SettingsClone().EqualsNotOverride(yOld[i]))
                            {
                                equal = false;
                                break;
                            }
                        }
                    }
                }
                if( !equal )
                    actions.clearAllDataOffline = true;
            }
            
            managerUpdatedObject.ZoneManager = true;
        }

        /// <summary>
        /// Reconciles one zone list by Id. A zone with matching settings gets them applied, and a
        /// zone with no match is removed and disposed. Each settings entry with Id -1 becomes a new
        /// zone with a fresh Id. An entry whose Id is neither -1 nor held by a zone is ignored.
        /// </summary>
        private void ApplySettings( List<IZone> zoneList,
            List<IZoneSettings> settingsList, Utility.DelayProvider provider )
        {
            // Removal waits until after the loop, because changing a list while iterating it with
            // foreach throws.
            List<IZone> removeList = new List<IZone>();
            foreach( IZone zone in zoneList )
            {
                IZoneSettings zoneSettings = settingsList.Find( s => { return s.Id == zone.Id; } );
                if( zoneSettings == null )
                    removeList.Add( zone );
                else
                {
                    zone.ApplySettings( zoneSettings, provider );
                }
            }

            foreach( IZone z in removeList )
            {
                zoneList.Remove( z );
                z.Dispose( provider );
            }
            // get new zones
            List<IZoneSettings> newZones = settingsList.FindAll( s => { return s.Id == -1; } );
            // Finds the gaps among the surviving ids in 0..Count-1. Example: surviving ids {0,2,5}
            // with Count 3 give a gap list of {1}. The first new zone gets 1 and the next ones get
            // the list count, skipping ids in use: 4, 6, 7, and so on.
            List<int> ids = new List<int>();
            for( int i = 0; i < zoneList.Count; ++i)
            {
                ids.Add( zoneList[i].Id );
            }
            ids.Sort();
            int currIdId = 0;
            List<int> idList = new List<int>();
            for( int i = 0; i < zoneList.Count; ++i )
            {
                if( currIdId < ids.Count && ids[currIdId] == i)
                    currIdId++;
                else
                    idList.Add( i );
            }

            currIdId = 0;
            foreach( IZoneSettings zs in newZones )
            {
                int id;
                if( currIdId < idList.Count )
                {
                    id = idList[currIdId];
                    currIdId++;
                }
                else
                {
                    id = zoneList.Count;
                    while( zoneList.Exists( z => z.Id == id ) )
                        id++;
                }
                zs.Id = id;

                // The settings type picks the zone class: VerticalZoneSettings makes a
                // VerticalZone, and anything else makes a DeltaZone.
                if( zs is VerticalZoneSettings )
                    zoneList.Add( new VerticalZone( zs, manager, provider ) );
                else
                    zoneList.Add( new DeltaZone( zs, manager, provider ) );
            }
        }

        /// <summary>
        /// Passes the advance to every zone, y list then x list.
        /// </summary>
        public void AdvanceTime( AdvanceInfo[] advanceInfos )
        {
            foreach( IZone iz in yZones )
            {
                iz.Update( advanceInfos );
            }
            foreach( IZone iz in xZones )
            {
                iz.Update( advanceInfos );
            }
        }

        public void AdvanceTime( long timeRef )
        {
            foreach( IZone iz in yZones )
            {
                iz.Update( timeRef );
            }
            foreach( IZone iz in xZones )
            {
                iz.Update( timeRef );
            }
        }

        public void ResetBuffers()
        {
            foreach( IZone iz in yZones )
            {
                iz.ResetBuffers();
            }
            foreach( IZone iz in xZones )
            {
                iz.ResetBuffers();
            }
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Builds one ZoneData per zone. Inspectra delta zones take min and max from the band value
        /// retriever and are flagged true. Other zones read min over timeRange, and max too when
        /// the first zone is IZoneWithMax. The array is sorted by ZoneData's own ordering. Without
        /// max values, each entry's max becomes the next entry's min, and the last gets
        /// Double.MaxValue. Example: mins 10, 20, 35 give 10-20, 20-35 and 35-MaxValue.
        /// </summary>
        private static ZoneData[] GetCurrentData( List<IZone> zones, TimeRange timeRange,
            InspectraBandValueRetriever inspectraBandValueRetriever = null)
        {
            ZoneData[] zoneDatas = new ZoneData[zones.Count];
            // An empty list returns here, before zones[0] is read below.
            if( zoneDatas.Length == 0 )
                return zoneDatas;
            // The first zone decides for the whole list whether max values are read and whether
            // the chaining below runs.
            bool zoneWithMax = zones[0] is IZoneWithMax;
            for( int j = 0; j < zones.Count; ++j )
            {
                IDeltaZoneInspectra inspectraZone;
                if( (inspectraZone = zones[j] as IDeltaZoneInspectra) != null && inspectraZone.IsInspectraZone )
                    zoneDatas[j] = new ZoneData( zones[j].Color,
                        inspectraZone.GetMin( inspectraBandValueRetriever ),
                        inspectraZone.GetMax( inspectraBandValueRetriever ), true );
                else
                    zoneDatas[j] = new ZoneData( zones[j].Color,
                        zones[j].GetMin( timeRange ),
                        zoneWithMax ? ( zones[j] as IZoneWithMax ).GetMax( timeRange ) : 
                        0.0, false );
            }
            Array.Sort(zoneDatas);
            if (!zoneWithMax)
            {
                for (int j = 0; j < zoneDatas.Length - 1; ++j)
                {
                    zoneDatas[j].max = zoneDatas[j + 1].min;
                }
                zoneDatas[zoneDatas.Length - 1].max = Double.MaxValue;
            }

            return zoneDatas;
        }

        /// <summary>
        /// Returns the x zones already stored in one record's curve data, without recomputing them.
        /// The result is empty when the curve or the record is missing.
        /// </summary>
        public ZoneData[] GetCurrentXData(Guid curveId, int record)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null)
                return Array.Empty<ZoneData>();
            CurveData data = curve.GetCurveData(record);
            if (data == null)
                return Array.Empty<ZoneData>();
            return data.ZonesX;
        }

        /// <summary>
        /// Y counterpart, returning the record's ZoneManagerOnlyYZones under the same empty-array
        /// rules.
        /// </summary>
        public ZoneData[] GetCurrentYData(Guid curveId, int record)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null)
                return Array.Empty<ZoneData>();
            CurveData data = curve.GetCurveData(record);
            if (data == null)
                return Array.Empty<ZoneData>();
            return data.ZoneManagerOnlyYZones;
        }

        /// <summary>
        /// Computes only from the delta zones that apply to curveId.
        /// </summary>
        public ZoneData[] GetCurrentZones_X( Guid curveId, TimeRange timeRange,
            InspectraBandValueRetriever inspectraBandValueRetriever = null )
        {
            return GetCurrentData( GetDeltaZonesRequired(curveId), timeRange, inspectraBandValueRetriever );
        }

        public ZoneData[] GetCurrentZones_X( TimeRange timeRange )
        {
            return GetCurrentData( xZones, timeRange );
        }

        /// <summary>
        /// Keeps zones that are not disabled and belong either to curveId or to no curve
        /// (Guid.Empty). Every xZones entry is read as a DeltaZone.
        /// </summary>
        private List<IZone> GetDeltaZonesRequired(Guid curveId)
        {
            List<IZone> deltaZonesRequired = new List<IZone>();
            for (int i = 0; i < xZones.Count; i++)
            {
                DeltaZone deltaZone = xZones[i] as DeltaZone;
                //if deltaZone disabled, don't include it in drawing
                if (deltaZone.Disabled)
                    continue;

                if (!deltaZone.CurveChannelId.Equals(Guid.Empty))
                { 
                    //zone belongs to a different curve, skip
                    if (!deltaZone.CurveChannelId.Equals(curveId))
                        continue;
                }
                deltaZonesRequired.Add(deltaZone);
            }
            return deltaZonesRequired;
        }

        public ZoneData[] GetCurrentZones_Y( TimeRange timeRange )
        {
            return GetCurrentData( yZones, timeRange );
        }

        /// <summary>
        /// Appends non-empty channel ids, x zones first. The list is not cleared and duplicates are
        /// not filtered.
        /// </summary>
        public void GetChannels( List<string> channels )
        {
            string channelId;
            foreach( IZone iz in xZones )
            {
                channelId = iz.ChannelId;
                if( !string.IsNullOrEmpty( channelId ) )
                    channels.Add( channelId );
            }
            foreach( IZone iz in yZones )
            {
                channelId = iz.ChannelId;
                if( !string.IsNullOrEmpty( channelId ) )
                    channels.Add( channelId );
            }
        }

        /// <summary>
        /// Fills three parallel lists with one entry per dynamic value, so index k of each list
        /// describes the same signal. Only delta zones with BandNumber &lt; 0 and vertical zones
        /// take part, and only for their non-static settings. A value below 0 is reported as not
        /// valid.
        /// </summary>
        public void GetSynchronizedSignals( TimeRange timeRange,
            List<string> idList, List<bool> validList, List<double> valueList )
        {
            foreach( IZone id in xZones )
            {
                DeltaZone deltaZone = id as DeltaZone;
                DeltaZoneSettings settings = deltaZone.SettingsClone() as DeltaZoneSettings;
                if( settings.BandNumber < 0 )
                {
                    if( !settings.DynSettings.IsStatic() )
                    {
                        double value = deltaZone.GetCurrentValue( timeRange );
                        bool valid = value >= 0;
                        idList.Add(settings.DynSettings.ChannelId);
                        validList.Add(valid);
                        valueList.Add(value);
                    }
                    if(!settings.DynSettingsDelta.IsStatic())
                    {
                        double deltaValue = deltaZone.GetCurrentValueDeltaIfAvailable(timeRange);
                        bool validDelta = deltaValue >= 0;
                        idList.Add(settings.DynSettingsDelta.ChannelId);
                        validList.Add(validDelta);
                        valueList.Add(deltaValue);
                    }
                }
            }
            foreach( IZone iz in yZones )
            {
                VerticalZone verticalZone = iz as VerticalZone;
                VerticalZoneSettings settings = verticalZone.SettingsClone() as VerticalZoneSettings;
                if( !settings.DynSettings.IsStatic() )
                {
                     double value = verticalZone.GetCurrentValue( timeRange );
                     bool valid = value >= 0;
                     idList.Add(settings.DynSettings.ChannelId);
                     validList.Add(valid);
                     valueList.Add(value);
                }
            }
        }

        public void UpdateBandZones( bool doNotClearData = false )
        {
            UpdateBandZones( doNotClearData, false );
        }

        /// <summary>
        /// Rebuilds band zones from each inspectra curve's metadata, then reapplies all settings.
        /// exisistingZonesBeforeUpdate collects the zones to keep. Every zone in either map that is
        /// not kept becomes outdated and is left out of the new x settings. New bands are appended
        /// as new settings, while matching band zones are updated in place.
        /// </summary>
        public void UpdateBandZones( bool doNotClearData, bool bHideNewBands )
        {
            // create case per channelid (one per curve at max)
            // because only need to update per curve
            var bandZoneChannelIdMap = new Dictionary<Guid, List<DeltaZone>>();
            var deltaZoneChannelIdMap = new Dictionary<Guid, List<DeltaZone>>();
            var outdatedZones = new List<DeltaZone>();
            List<DeltaZoneSettings> newBandZones = new List<DeltaZoneSettings>();

            // Delta zones without a curve are kept unconditionally. Band zones without a curve are
            // in neither map, so they are never marked outdated.
            var exisistingZonesBeforeUpdate = new List<DeltaZone>();
            for( int i = 0; i < xZones.Count; ++i )
            {
                DeltaZone dz = xZones[i] as DeltaZone;
                if( dz.BandNumber >= 0 )
                {
                    if( dz.CurveChannelId != Guid.Empty )
                    {
                        List<DeltaZone> dzes;
                        if( bandZoneChannelIdMap.TryGetValue( dz.CurveChannelId, out dzes ) )
                        {
                            dzes.Add( dz );
                        }
                        else
                        {
                            bandZoneChannelIdMap.Add( dz.CurveChannelId, new List<DeltaZone> { dz } );
                        }
                    }
                }
                else
                {
                    if( dz.CurveChannelId != Guid.Empty )
                    {
                        List<DeltaZone> dzes;
                        if( deltaZoneChannelIdMap.TryGetValue( dz.CurveChannelId, out dzes ) )
                        {
                            dzes.Add( dz );
                        }
                        else
                        {
                            deltaZoneChannelIdMap.Add( dz.CurveChannelId, new List<DeltaZone> { dz } );
                        }
                    }
                    else
                    {
                        // maybe not set atm, so put it in all zones; those that do not have assigned
                        // a curve will remain
                        List<DeltaZone> dzes;
                        if( deltaZoneChannelIdMap.TryGetValue( Guid.Empty, out dzes ) )
                        {
                            dzes.Add( dz );
                        }
                        else
                        {
                            deltaZoneChannelIdMap.Add( Guid.Empty, new List<DeltaZone> { dz } );
                        }
                        exisistingZonesBeforeUpdate.Add( dz );
                    }
                }
            }

            var inspectraBandsTitleMap = new Dictionary<Guid, string>();

            // foreach curve
            foreach( Curve curve in manager.AcManager.Curves )
            {
                Guid curveId = curve.GetCurveId();

                // A non-inspectra curve keeps only its plain delta zones; its band zones stay
                // unkept and become outdated below.
                if( !curve.IsInspectraCurve )
                {
                    if( deltaZoneChannelIdMap.TryGetValue( curveId, out List<DeltaZone> udzs ) )
                    foreach( DeltaZone delta in udzs )
                    {
                        exisistingZonesBeforeUpdate.Add( delta );
                    }
                    continue;
                }
                
                if( deltaZoneChannelIdMap.TryGetValue( curveId, out List<DeltaZone> udzs1 ) )
                {
                    foreach( DeltaZone delta in udzs1 )
                    {
                        exisistingZonesBeforeUpdate.Add( delta );
                    }
                }

                var inspectraId = curve.InspectraId;

                inspectraBandsTitleMap.Add( curve.GetCurveId(), inspectraId );

                // When the view has no metadata for this inspectra id, the else branch keeps all
                // of the curve's band zones as they are.
                var metadata = manager.View.GetCalculationInformation( inspectraId ) as IBandMetadata;
                // if curve has metadata in view's inf (from agent) use that to determine number of bands etc.
                if( metadata != null )
                {
                    // put sorted zones in a dictionary by index
                    Dictionary<int, DeltaZone> zones = new Dictionary<int, DeltaZone>();
                    // Band zones of this curve, indexed by band number. If two zones share a
                    // number, the later one wins, and the earlier one ends up outdated.
                    if( bandZoneChannelIdMap.TryGetValue( curveId, out List<DeltaZone> dzes ) )
                    {
                        foreach( DeltaZone zone in dzes )
                        {
                            zones[zone.BandNumber] = zone;
                        }
                    }

                    for( int i = 0; i < metadata.BandMetadata.Count; ++i )
                    {
                        BandMetadata bandMetadata = metadata.BandMetadata[i];
                        //ShowBand property of bandMetadata is given in agent, while zones are controlled by
                        //ui-defined bands on/off controls
                        DeltaZone zone;
                        if( zones.TryGetValue( bandMetadata.BandNumber, out zone ) )
                        {
                            exisistingZonesBeforeUpdate.Add( zone );
                        }

                        Color[] colorPoolBands = manager.GetResourceSettings().colorPoolBands;
                        // Existing zones start from their own settings and keep their color. A new
                        // band with a non-negative number takes a pool color and starts enabled
                        // unless bHideNewBands is set.
                        DeltaZoneSettings newZoneSettings = zone != null ? zone.SettingsClone() as DeltaZoneSettings : new DeltaZoneSettings();
                        if (zone == null && bandMetadata.BandNumber >= 0)
                        {
                            //if it is a new band
                            newZoneSettings.Color = GetColorOfNewBand(bandMetadata.BandNumber, colorPoolBands);
                            newZoneSettings.Enabled = !bHideNewBands;
                        }
                        else if (zone != null)
                        {
                            //if it is an old band, keep its old color
                            newZoneSettings.Color = zone.Color;
                        }
                        // The band number, curve, descriptions and both dynamic values are
                        // rewritten for new and existing zones alike. The dynamic values are this
                        // band's center and delta, read from the curve's inspectra id.
                        newZoneSettings.BandNumber = bandMetadata.BandNumber;
                        newZoneSettings.CurveChannelId = curveId;
                        newZoneSettings.CenterDescription = bandMetadata.Center;
                        newZoneSettings.DeltaDescription = bandMetadata.Delta;
                        newZoneSettings.DynSettings = new InspectraDynValueSettings
                        {
                            BandNumber = bandMetadata.BandNumber,
                            Feature = InspectraDynValueFeature.Center,
                            ChannelId = inspectraId
                        };
                        newZoneSettings.DynSettingsDelta = new InspectraDynValueSettings
                        {
                            BandNumber = bandMetadata.BandNumber,
                            Feature = InspectraDynValueFeature.Delta,
                            ChannelId = inspectraId
                        };

                        if( zone == null )
                        {
                            newBandZones.Add( newZoneSettings );
                        }
                        else
                        {
                            zone.ApplySettings( newZoneSettings, manager.View.Provider );
                        }
                    } // end of for metadata in metadatalist
                    // Band zones whose number no longer appears in the metadata are outdated.
                    if( bandZoneChannelIdMap.TryGetValue( curveId, out List<DeltaZone> lstdzes ) )
                    {
                        foreach( DeltaZone zone in lstdzes )
                        {
                            if( !exisistingZonesBeforeUpdate.Contains( zone ) )
                            {
                                outdatedZones.Add( zone );
                            }
                        }
                    }
                }
                else
                {
                    if( bandZoneChannelIdMap.TryGetValue( curveId, out List<DeltaZone> dzes ) )
                    {
                        exisistingZonesBeforeUpdate.AddRange( dzes );
                    }
                }
            }

            // foreach invalid (curve not there) curve
            foreach( Guid channelId in deltaZoneChannelIdMap.Keys )
            {
                // Catches plain delta zones of curves absent from AcManager.Curves, since only
                // listed curves added theirs to the kept list.
                foreach( DeltaZone zone in deltaZoneChannelIdMap[channelId] )
                {
                    if (!exisistingZonesBeforeUpdate.Contains(zone))
                        outdatedZones.Add(zone);
                }
            }
            foreach (Guid channelId in bandZoneChannelIdMap.Keys)
            {
                foreach (DeltaZone zone in bandZoneChannelIdMap[channelId])
                {
                    // Catches band zones of missing or non-inspectra curves. The Contains check
                    // avoids adding zones already marked in the curve loop a second time.
                    if (!exisistingZonesBeforeUpdate.Contains(zone) && !outdatedZones.Contains(zone))
                        outdatedZones.Add(zone);
                }
            }

            //remove existing band zones that are not in current available curve ids
            var newZoneList = new List<DeltaZoneSettings>();
            // Outdated zones are disposed and left out of the list, so the ApplySettings call
            // below drops them from xZones because no settings carry their Id.
            for( int i = 0; i < xZones.Count; ++i )
            {
                var dz = xZones[i] as DeltaZone;
                if( outdatedZones.Contains( dz ) )
                {
                    dz.Dispose( manager.View.Provider );
                }
                else
                {
                    newZoneList.Add( dz.SettingsClone() as DeltaZoneSettings );
                }
            }
            foreach( var newSettings in newBandZones )
            {
                newZoneList.Add( newSettings );
            }

            // The y settings come from the current zones unchanged; only the x list is replaced.
            ZoneManagerSettings settings = CreateSettings();
            settings.xSettings = newZoneList;
            // Fresh flags collect whatever ApplySettings requests. doNotClearData then forces
            // clearAllData off before the actions run.
            var actions = new SettingsActions(  false, false  );
            var managerUpdatedObject = new ManagerUpdatedObject( false );
            ApplySettings( settings, manager.View.Provider, actions, managerUpdatedObject );
            if( doNotClearData )
                actions.clearAllData = false;
            manager.PerformActions( actions );
            manager.View.ManagerUpdated( managerUpdatedObject );
        }

        /// <summary>
        /// Cycles through the pool by band number. Example: with four colors, band 6 takes index 6
        /// % 4 = 2. A negative band or an empty pool gives Color.Empty.
        /// </summary>
        public static Color GetColorOfNewBand( int bandNumber, Color[] colorPoolBands )
        {
            if (bandNumber < 0)
                return Color.Empty;
            //if the pool is empty, return empty, otherwise it can cause an "Attempted to divide by zero."
            //since the default spectrum settings now contains the defaultBandColorPool which was empty.
            if (colorPoolBands.Length == 0)
                return Color.Empty;
            return colorPoolBands[bandNumber % colorPoolBands.Length];
        }

        /// <summary>
        /// Returns the color of the first x zone matching both curve and band, with ok true.
        /// Otherwise it returns Color.Empty with ok false.
        /// </summary>
        public Color GetColorOfBand(System.Guid curveId, int bandNumber, out bool ok)
        {
            int vcount = this.xZones.Count;

            Color foundColor = Color.Empty;
            ok = false;

            for (int i = 0; i < vcount; i++)
            {
                var dz = this.xZones[i] as DeltaZone;

                if (dz.CurveChannelId == curveId)
                {
                    if (dz.BandNumber == bandNumber)
                    {
                        ok = true;
                        foundColor = dz.Color;
                        break;
                    }
                }
            }
            return foundColor;
        }

        /// <summary>
        /// Disable inspectra zones of a given curve.
        /// </summary>
        public void RemoveAllColorBands(Guid curveGuid)
        {
            for (int i = this.xZones.Count-1; i >= 0; --i)
            {
                var dz = this.xZones[i] as DeltaZone;

                if (dz != null && dz.CurveChannelId == curveGuid && dz.IsInspectraZone)
                {
                    var dzsettings = dz.SettingsClone() as DeltaZoneSettings;
                    if (dzsettings != null)
                    {
                        // if the inspectra curve has been deleted, the bands should not draw as well
                        dzsettings.Disabled = true;
                        dz.ApplySettings(dzsettings, this.manager.View.Provider);
                    }
                }
            }
            UpdateBandZones(true); // do not clear data, as it is reclalculated there automatically
        }

        /// <summary>
        /// This is the initial enabling and setting up. It does not change colors.
        /// Band zone definitions (min/max) do not change because of this.
        /// </summary>
        public void EnableColorZonesIfBandsEnabled( Guid curveGuid )
        {
            // show is true only when bands are shown and their color is applied to the spectrum.
            bool show = false;

            BandsAndEventsSettings balSettings = manager.AcManager.BandsAndEventsSettings;
            if (balSettings.ShowBands && balSettings.ApplyBandColorToSpectrum)
                show = true;

            Curve curve = manager.AcManager.GetCurveWithCurveId(curveGuid);

            // Every inspectra zone in xZones is visited whatever its curve, while band metadata is
            // read from the curve given by curveGuid.
            foreach (IZone zone in this.xZones)
            {
                var dz = zone as DeltaZone;

                if (dz != null && dz.IsInspectraZone)
                {
                    var tempshow = show;  // save real value
                    // When show is false, meta.ShowBand && tempshow is always false, so zones with
                    // metadata get target false and zones without metadata are skipped. When show
                    // is true, every inspectra zone gets target true without a metadata lookup.
                    if (!tempshow)
                    {
                        ViewBandMetadata meta = curve.GetBandMetadata(dz.BandNumber);
                        if (meta == null)
                            continue;
                        tempshow = (meta.ShowBand && tempshow);
                    }
                   
                    // Settings are rewritten only when the zone's Disabled flag equals the target
                    // value.
                    if (dz.Disabled == tempshow)
                    {
                        var settings = dz.SettingsClone() as DeltaZoneSettings;
                        settings.Enabled = tempshow;
                        dz.ApplySettings(settings, manager.View.Provider);
                    }
                }
            }
            
            UpdateBandZones(true); // do not clear data, as it is reclalculated there automatically
        }

        public void DisableColorZones(Guid curveGuid)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveGuid);

            // checking band zone invalidation when un-teach
            // some bands might not need display, so do not enable all
            foreach( IZone zone in this.xZones )
            {
                var dz = zone as DeltaZone;

                if( dz != null && dz.IsInspectraZone)
                {
                    // The target is always false here. Each inspectra zone with band metadata is
                    // set to Enabled false when its Disabled flag is false, and zones without
                    // metadata are skipped.
                    var tempshow = false;  // save real value
                    if (!tempshow)
                    {
                        ViewBandMetadata meta = curve.GetBandMetadata(dz.BandNumber);
                        if( meta == null )
                            continue;
                        tempshow = ( meta.ShowBand && tempshow );
                    }

                    if (dz.Disabled == tempshow)
                    {
                        var settings = dz.SettingsClone() as DeltaZoneSettings;
                        settings.Enabled = tempshow;
                        dz.ApplySettings(settings, manager.View.Provider);
                    }
                }
            }
            
            UpdateBandZones(true); // do not clear data, as it is reclalculated there automatically
        }

        /// <summary>
        /// Matches inspectra zones by band number alone, and rewrites only those whose Disabled
        /// flag equals enabled. Unlike the methods above, it does not run UpdateBandZones
        /// afterwards.
        /// </summary>
        public void EnableColorZone(Guid curveGuid, int bandNumber, bool enabled)
        {
            var vcount = this.xZones.Count;
            for (int i = 0; i < vcount; i++)
            {
                var dz = this.xZones[i] as DeltaZone;

                if (dz != null && dz.IsInspectraZone && dz.BandNumber == bandNumber &&
                    dz.Disabled == enabled)
                {
                    var settings = dz.SettingsClone() as DeltaZoneSettings;
                    settings.Enabled = enabled;
                    dz.ApplySettings(settings, this.manager.View.Provider);
                }
            }
        }

        #endregion
    }
}
