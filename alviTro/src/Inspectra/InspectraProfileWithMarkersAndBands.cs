namespace cytaRio.Shared.Inspectra
{
    using qualelia.Utility;
    using alviTro.Expressions;
    using alviTro.Storage.ProtectableElements;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;

    /// <summary>
    /// generic class for FFT profiles having markers and bands
    /// </summary>
    public abstract class InspectraProfileWithMarkersAndBands : InspectraProfileWithMarkers
    {
        /// <summary>
        /// Default cap for new profiles; LoadFromXml also uses it as the floor when the file has no
        /// MaximumNumberOfBands element.
        /// </summary>
        public static int CurrentMaximumNumberOfBandsDefault = 77;

        /// <summary>
        /// Caps InsertBand: once the list holds this many bands, inserting fails.
        /// </summary>
        protected int currentMaximumNumberOfBands = CurrentMaximumNumberOfBandsDefault;
        protected BindingList<CInspectraBand> profileBands; // list of fixed bands

        /// <summary>
        /// property with bands configuration type (Off, Fixed, Custom)
        /// </summary>
        public abstract IncycleBandConfigurationType BandConfigurationType { get; set; }

        /// <summary>
        /// FixedNumberOfBands property. number of bands from svgn, abgn or mxxx expressions
        /// </summary>
        public abstract int FixedNumberOfBands { get; set; } // abstract because can be from svgn, abgn or mxxx expressions, or const


        /// <summary>
        /// Starts with an empty band list, so GetBand returns null for every number until bands are
        /// added or loaded.
        /// </summary>
        protected InspectraProfileWithMarkersAndBands(ProfileBaseType profileType) : base(profileType)
        {
            profileBands = new BindingList<CInspectraBand>();
        }

        /// <summary>
        /// ProfileBands property
        /// </summary>
        public BindingList<CInspectraBand> ProfileBands
        {
            get { return profileBands; }
            // Replaces the list reference itself; callers holding the old list no longer see
            // changes made through this profile.
            set { profileBands = value; }
        }

        /// <summary>
        /// copy of the bands as a list, without changing BindingList ProfileBands, because it is needed to easily return to current band count without
        /// reloading last used profile (in ConfigForm)
        /// </summary>
        public List<CInspectraBand> ProfileBandsList
        {
            // Shallow copy: the list is new but the band objects are shared, so editing a band
            // here edits the profile's band.
            get { return new List<CInspectraBand>(profileBands); }
        }

        /// <summary>
        /// number of maximum number of bands currently set in dialogs.
        /// </summary>
        public int CurrentMaximumNumberOfBands
        {
            get { return currentMaximumNumberOfBands; }
            set { currentMaximumNumberOfBands = value; }
        }

        /// <summary>
        /// gets wether band is set as used
        /// </summary>
        /// <param name="bandNumber">the band number</param>
        /// <returns>true if set as used, else false</returns>
        public virtual bool IsBandUsed(int bandNumber)
        {
            // Off means no band counts as used, whatever the list holds.
            if (BandConfigurationType == IncycleBandConfigurationType.Off)
                return false;
            // Fixed (and any other non-Custom type) treats bands 0..FixedNumberOfBands-1 as used
            // without looking at the list; e.g. FixedNumberOfBands 3 makes 0, 1, 2 used and 3
            // unused.
            if (BandConfigurationType != IncycleBandConfigurationType.Custom)
                return bandNumber >= 0 && bandNumber < FixedNumberOfBands;
            // Custom relies on the per-band IsUsed flag; an out-of-range number gives null and so
            // false.
            CInspectraBand band = GetBand(bandNumber);
            return band != null && band.IsUsed;
        }

        /// <summary>
        /// GetGlobalMaximumNumberOfBands
        /// </summary>
        /// <returns>GetGlobalMaximumNumberOfBands</returns>
        public int GetGlobalMaximumNumberOfBands()
        {
            return GetGlobalMaximumNumberOfBands(profileType);
        }

        /// <summary>
        /// GetGlobalMaximumNumberOfBands
        /// </summary>
        /// <param name="profileType">type of profile</param>
        /// <returns>GetGlobalMaximumNumberOfBands</returns>
        public static int GetGlobalMaximumNumberOfBands(ProfileBaseType profileType)
        {
            // Spectrum profiles share the marker limit; every other profile type allows up to 6400
            // bands.
            if (profileType == ProfileBaseType.Spectrum)
                return GlobalMaxNumberOfMarkers;
            return 6400;
        }


        /// <summary>
        /// GetFilter
        /// </summary>
        /// <param name="profileType">type of profile</param>
        /// <param name="section">section of profile</param>
        /// <returns>ExpressionInputFilter</returns>
        public static ExpressionInputFilter GetFilter(ProfileBaseType profileType, InspectraSpectrumProfileSection section)
        {
            // Snapshot profiles take their own filters and return null for any section other than
            // the four listed, never falling through to the generic filters below.
            if (profileType == ProfileBaseType.SnapshotSpectrum)
            {
                // take snapshot specific filter for Bands, Markers and Combinations for sections
                switch (section)
                {
                    case InspectraSpectrumProfileSection.Bands:
                    case InspectraSpectrumProfileSection.Markers:
                    case InspectraSpectrumProfileSection.Combinations:
                        return SnapshotInspectraSpectrumProfile.GetFilter(section);
                    case InspectraSpectrumProfileSection.Events:
                        return ExpressionInputFilters.InputFilterEvents;
                    default:
                        return null;
                }
            }
            
            // get filter from some generic class sections when not snapshot profile
            if (section == InspectraSpectrumProfileSection.Markers)
            {
                // Cycle, CycleTeach and CycleAI share the cycle marker filter; all other types use
                // the spectrum marker filter.
                if (profileType == ProfileBaseType.Cycle || profileType == ProfileBaseType.CycleTeach || profileType == ProfileBaseType.CycleAI)
                    return ExpressionInputFilters.InputFilterMarkers_Cycle;
                return ExpressionInputFilters.InputFilterMarkers_Spectrum;
            }
            switch (section)
            {
                case InspectraSpectrumProfileSection.Bands:
                    return ExpressionInputFilters.InputFilterBands;
                case InspectraSpectrumProfileSection.Combinations:
                    return ExpressionInputFilters.InputFilterCombinations;
                case InspectraSpectrumProfileSection.Events:
                    return ExpressionInputFilters.InputFilterEvents;
                default:
                    return null;
            }
        }

        /// <summary>
        /// gets all profile bands set as used
        /// </summary>
        /// <returns>used profile bands</returns>
        public virtual List<CInspectraBand> GetUsedBands()
        {
            var usedBands = new List<CInspectraBand>();
            foreach (CInspectraBand band in profileBands)
                if (band.IsUsed) usedBands.Add(band);
            return usedBands;
        }

        /// <summary>
        /// test wether actual band has equal "properties" than passed profile's bands
        /// </summary>
        /// <param name="obj">object to test agains</param>
        /// <returns>true if equal bands else false</returns>
        public bool HasEqualBands(object obj)
        {
            // Only another InspectraSpectrumProfile can compare equal; any other type, including a
            // sibling derived from this class, gives false.
            if (obj == null) return false;
            InspectraSpectrumProfile other = obj as InspectraSpectrumProfile;
            if (other == null) return false;
            // Bands are compared pairwise by position, so the same bands in a different order
            // count as different.
            if (profileBands.Count != other.ProfileBands.Count) return false;
            for (int i = 0; i < ProfileBands.Count; i++)
                if (!ProfileBands[i].Equals(other.ProfileBands[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// gets the list of strings of place holders which are used in the configuration
        /// </summary>
        /// <param name="expressionCompiler">compiler</param>
        /// <param name="onlyUsed">only used markers/bands</param>
        /// <param name="bIncludeSpeed">include Speed in the list</param>
        /// <returns>list!!! of strings of place holders which are used</returns>
        public override List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase expressionCompiler, bool onlyUsed, bool bIncludeSpeed)
        {
            List<string> list = base.GetUsedPlaceholderStrings(expressionCompiler, onlyUsed, bIncludeSpeed);
            // A copy is taken even when all bands are wanted, so the loop never walks the live
            // list.
            List<CInspectraBand> bands = onlyUsed ? GetUsedBands() : new List<CInspectraBand>(profileBands);

            foreach (CInspectraBand band in bands)
            {
                List<string> bandPlaceholders = band.GetPresentPlaceholderStrings(expressionCompiler, onlyUsed);
                foreach (string placeholder in bandPlaceholders)
                {
                    // Marker, band and special placeholders are left out, as are duplicates
                    // already in the base list.
                    if (!list.Contains(placeholder) &&
                        !MarkerPlaceholderDefinition.IsMarkerPlaceholder(placeholder, profileType, null) &&
                        !BandPlaceholderDefinition.IsBandPlaceholder(placeholder, profileType, null, true) &&
                        !IsSpecialPlaceholder(placeholder))
                    {
                        // Speed is matched case-insensitively and kept only when bIncludeSpeed is
                        // set.
                        if (bIncludeSpeed || String.Compare(placeholder, PlaceholderDefinition.SpeedPlaceholderName, true) != 0)
                            list.Add(placeholder);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// performs compile
        /// </summary>
        /// <param name="compiler">expression compiler used for compile</param>
        public override void Compile(CExpressionCompilerBase compiler)
        {
            base.Compile(compiler);

            // The compiler needs this profile while the bands compile, and is cleared afterwards
            // so it holds no reference to it.
            compiler.Profile = this;
            foreach (CInspectraBand band in profileBands)
            {
                // Unused bands are skipped and keep whatever compiled state they had.
                if (band.IsUsed) band.Compile(compiler);
            }
            compiler.Profile = null;
        }

        /// <summary>
        /// gets CInspectraBand by bandnumber
        /// </summary>
        /// <param name="bandNumber">number of bands, starting from 0</param>
        /// <returns>found band or null</returns>
        public CInspectraBand GetBand(int bandNumber)
        {
            return (bandNumber >= 0 && bandNumber < profileBands.Count) ?
                profileBands[bandNumber] : null;
        }

        /// <summary>
        /// fills passed list of expressioninfos with members from the profile part
        /// </summary>
        /// <param name="expressionInfos">list to get the expressioninfos</param>
        public override void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            base.GetAllExpressionInfos(expressionInfos);
            foreach (CInspectraBand band in profileBands)
            {
                // Unused bands are included too, so renumbering also rewrites their expressions.
                band.GetAllExpressionInfos(expressionInfos);
            }
        }

        /// <summary>
        /// switches position of two bands using exiting functions, updates placeholders afterwards
        /// </summary>
        /// <param name="config">configuration</param>
        /// <param name="bandNumber1">index of first band</param>
        /// <param name="bandNumber2">index of second band</param>
        public void SwitchBands(IConfig config, int bandNumber1, int bandNumber2)
        {
            CInspectraBand band1 = GetBand(bandNumber1);
            CInspectraBand band2 = GetBand(bandNumber2);

            // Either number out of range leaves the list and the expressions untouched.
            if (band1 == null || band2 == null) return;

            // Number fields and list slots are swapped together so that band i stays at index i.
            band1.Number = bandNumber2;
            band2.Number = bandNumber1;

            // SwitchBandPlaceholders runs after the swap: it looks up bands by their new numbers,
            // so a placeholder that pointed to band 1 now resolves to the band at slot 1 and is
            // rewritten to slot 2.
            profileBands[bandNumber2] = band1;
            profileBands[bandNumber1] = band2;

            // update placeholders of the switched bands
            SwitchBandPlaceholders(config, bandNumber1, bandNumber2);
        }

        /// <summary>
        /// remove a band at bandnumber, take care of updating the band numbers
        /// </summary>
        /// <param name="bandNumber">number of the band to remove</param>
        /// <param name="updatePlaceholders">whether to update expressions with related placeholders to bands</param>
        /// <param name="config">config of placeholders</param>
        public void RemoveBand(int bandNumber, bool updatePlaceholders, IConfig config)
        {
            // Throws ArgumentOutOfRangeException for a number outside the list; nothing is
            // renumbered in that case.
            // Placeholders are parsed before the list changes, so bands are matched by their old
            // numbers.
            if (updatePlaceholders)
            {
                // update placeholders in expressions, with decrement
                DecreaseBandNumberOfPlaceholders(config, bandNumber + 1, 1);
            }
            profileBands.RemoveAt(bandNumber);
            // update numbers of bands after removed band
            if (bandNumber < profileBands.Count)
            {
                // Each band after the gap moves down one; e.g. removing band 2 of 5 gives the old
                // bands 3 and 4 the numbers 2 and 3.
                for (int i = bandNumber; i < profileBands.Count; i++)
                    profileBands[i].Number = i;
            }
        }

        /// <summary>
        /// insert a band to correct position, take care of updating the band numbers
        /// </summary>
        /// <param name="newBand">new band to insert</param>
        /// <param name="updatePlaceholders">whether to update expressions with related placeholders to bands</param>
        /// <param name="config">config of placeholders</param>
        public bool InsertBand(CInspectraBand newBand, bool updatePlaceholders, IConfig config)
        {
            // The cap is checked before the position, so a full list rejects any insert.
            if (profileBands.Count >= CurrentMaximumNumberOfBands)
                return false;

            // Number equal to Count appends; anything larger is rejected. A negative number is not
            // checked here and Insert then throws.
            if (newBand.Number > profileBands.Count)
                return false;

            // The new band keeps its own Number; only the bands after it are shifted up by one.
            // Placeholders are shifted before the new band is inserted, so bands are matched by
            // their old numbers and the new band's placeholders are left alone.
            if (updatePlaceholders)
            {
                // update placeholders in expressions, with increment
                IncreaseBandNumberOfPlaceholders(config, newBand.Number, 1);
            }

            profileBands.Insert(newBand.Number, newBand);
            // update numbers of bands after inserted band
            for (int i = newBand.Number + 1; i < profileBands.Count; i++)
                profileBands[i].Number += 1;

            return true;
        }

        /// <summary>
        /// renumbers all inspectra placeholders present in the configuration which belong to bands up to the desired number
        /// this method is used when expressions are to be moved or removed from this profile or the history profile
        /// </summary>
        /// <param name="config">the active configuration</param>
        /// <param name="bandNumberFrom">all placeholders pointing to bands with numbers above and equal to this number are changed</param>
        /// <param name="numberToIncrease">the number to increase</param>
        public void IncreaseBandNumberOfPlaceholders(IConfig config, int bandNumberFrom, int numberToIncrease)
        {
            ChangeBandNumberOfPlaceholders(config, bandNumberFrom, numberToIncrease, true);
        }

        /// <summary>
        /// renumbers all inspectra placeholders present in the configuration which belong to bands up to the desired number
        /// this method is used when expressions are to be moved or removed from this profile or the history profile
        /// </summary>
        /// <param name="config">the active configuration</param>
        /// <param name="bandNumberFrom">all placeholders pointing to bands with numbers above and equal to this number are changed</param>
        /// <param name="numberToDecrease">the number to decrease</param>
        public void DecreaseBandNumberOfPlaceholders(IConfig config, int bandNumberFrom, int numberToDecrease)
        {
            ChangeBandNumberOfPlaceholders(config, bandNumberFrom, numberToDecrease, false);
        }

        /// <summary>
        /// renumbers all inspectra placeholders present in the configuration which belong to bands up to the desired number
        /// this method is used when expressions are to be moved or removed from this profile or the history profile
        /// </summary>
        /// <param name="config">the active configuration</param>
        /// <param name="bandNumberFrom">all placeholders pointing to bands with numbers above or equal and this number are changed</param>
        /// <param name="numberToChange">the number to change</param>
        /// <param name="increaseTrueDecreaseFalse">whether to increase or decrease the config band numbers</param>
        private void ChangeBandNumberOfPlaceholders(IConfig config, int bandNumberFrom, int numberToChange, bool increaseTrueDecreaseFalse)
        {
            // Expressions of every band, used or not, plus those gathered by the base class, are
            // rewritten.
            var expressionInfos = new List<ExpressionInfo>();
            GetAllExpressionInfos(expressionInfos);

            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            compiler.Profile = this;
            int endCorrectionIntValue = increaseTrueDecreaseFalse ? 1 : -1;

            foreach (ExpressionInfo expressionInfo in expressionInfos)
            {
                // Each expression is compiled first so its placeholders can be listed; one that
                // fails to compile keeps its text.
                compiler.CompileExpression(expressionInfo, false, true);
                if (expressionInfo.CompiledExpression != null)
                {
                    var placeHolders = new HashSet<string>();
                    expressionInfo.CompiledExpression.GetPlaceholders(placeHolders);
                    bool bReplaced = false;
                    var replacements = new Dictionary<string, string>();
                    foreach (string placeholder in placeHolders)
                    {
                        string bandPlaceholderNew = null;
                        // Placeholders are resolved against the bands as they are now, so the
                        // caller must call this before renumbering the list.
                        ExpressionInfo eiFound = BandPlaceholderDefinition.ParseExpressionInfo(placeholder, this, out CInspectraBand bandForExpression, out SpecialPlaceholderType specialType, out bool bFlag);
                        // Needs a resolved band, and either an expression or a special type that
                        // needs none.
                        if (bandForExpression != null && (eiFound != null || !SpecialPlaceholderDefinition.RequiresExpression(specialType)))
                        {
                            // bFlag placeholders and bands below bandNumberFrom keep their
                            // numbers.
                            if (!bFlag && bandForExpression.Number >= bandNumberFrom)
                            {
                                // Example: band 4 with a decrease of 1 becomes 3.
                                int newBandOrMarkerNumber = bandForExpression.Number + endCorrectionIntValue * numberToChange;
                                bandPlaceholderNew = BandPlaceholderDefinition.ReplaceBandNumberOrNameInBandPlaceholder(placeholder, String.Empty, ProfileType, newBandOrMarkerNumber, false);
                            }
                        }
                        if (bandPlaceholderNew != null)
                        {
                            // replace expression, as placeholder is used
                            string placeholderOld = PlaceholderDefinition.GetPlaceholderStringWithBrackets(placeholder);
                            string placeholderNew = PlaceholderDefinition.GetPlaceholderStringWithBrackets(bandPlaceholderNew);
                            // Every occurrence of the bracketed form is replaced, all
                            // placeholders in one pass, so a shifted one is not shifted again.
                            replacements[placeholderOld] = placeholderNew;
                            bReplaced = true;
                        }
                    }
                    // compile new expression if it was replaced somewhere
                    if (bReplaced)
                    {
                        expressionInfo.Expression = ReplacePlaceholdersAtOnce(expressionInfo.Expression, replacements);
                        compiler.CompileExpression(expressionInfo, false, true);
                    }
                }
            }
        }

        public override void PerformPlaceholderNameChangesInProfile(Dictionary<string, string> nameChanges)
        {
            base.PerformPlaceholderNameChangesInProfile(nameChanges);

            foreach (CInspectraBand band in profileBands)
            {
                band.PerformPlaceholderNameChanges(nameChanges);
            }
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement bandParametersNode = base.SaveToXml(doc, bHash, bFull);

            // Cycle profiles write bands only when the configuration is Custom; other types always
            // write them.
            if (!(this is InspectraCycleProfile) || this.BandConfigurationType == IncycleBandConfigurationType.Custom)
            {
                XmlElement bandsNode = doc.CreateElement("Bands");
                // The cap is written to the parent node, not into Bands, which matches where both
                // load methods read it.
                XmlHelper.AddElement(bandParametersNode, "MaximumNumberOfBands", currentMaximumNumberOfBands);
                foreach (CInspectraBand band in ProfileBands)
                    bandsNode.AppendChild(band.SaveToXml(doc));
                bandParametersNode.AppendChild(bandsNode);
            }
            return bandParametersNode;
        }

        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            base.LoadFromXmlWithReuse(profileNode);

            // Stays -1 when no Band elements are present.
            int maxBandNumberFound = -1;
            XmlNode node = profileNode[@"Bands"];
            if (node != null)
            {
                foreach (XmlNode bandNode in node.ChildNodes)
                {
                    if (bandNode.Name.Equals(@"Band"))
                    {
                        int bandNumber = XmlHelper.LoadElementInt(bandNode, @"BandNumber");
                        if (bandNumber < 0)
                            throw new AlviTroException("InvalidIoConfigFile");
                        else
                            maxBandNumberFound = Math.Max(bandNumber, maxBandNumberFound);

                        // check if it's a new band or if it's already existing
                        bool bIsNew = false;
                        // A band already at that number is reloaded in place, keeping its object
                        // and runtime type; a missing number makes a plain CInspectraBand.
                        CInspectraBand band = GetBand(bandNumber);
                        if (band == null)
                        {
                            band = new CInspectraBand();
                            band.EventMode = EventMode; // by default, use the profiles event mode.
                            bIsNew = true;
                        }

                        band.LoadFromXml(bandNode);

                        // New bands are appended, so band numbers in the file are assumed to run
                        // in order from the current count.
                        if (bIsNew)
                            ProfileBands.Add(band);
                    }
                }

                // remove bands beyond the highest band number found
                for (int i = ProfileBands.Count - maxBandNumberFound - 1; i > 0 && ProfileBands.Count > 0; i--)
                    ProfileBands.RemoveAt(ProfileBands.Count - 1);
            }
            // When the file has no value, the fallback is the larger of the default and the loaded
            // count, so loaded bands never exceed the cap.
            currentMaximumNumberOfBands = XmlHelper.LoadElementInt(profileNode, @"MaximumNumberOfBands", Math.Max(CurrentMaximumNumberOfBandsDefault, ProfileBands.Count));
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            // Full load rebuilds the band list from the file instead of reusing bands.
            ProfileBands.Clear();

            XmlNode node = profileNode[@"Bands"];
            if (node != null)
            {
                foreach (XmlNode bandNode in node.ChildNodes)
                {
                    if (bandNode.Name.Equals(@"Band"))
                    {
                        int bandNumber = XmlHelper.LoadElementInt(bandNode, @"BandNumber");
                        // Band numbers must start at 0 and have no gaps or repeats, otherwise the
                        // file is rejected.
                        if (bandNumber < 0 || bandNumber != this.ProfileBands.Count)
                            throw new AlviTroException("InvalidIoConfigFile");

                        int functionNumber = XmlHelper.LoadElementInt(bandNode, @"Function", -1);
                        int positionNumber = XmlHelper.LoadElementInt(bandNode, @"Position", -1);

                        CInspectraBand band;
                        // The band type comes from which element is present; Function wins if both
                        // Function and Position are there.
                        if (functionNumber >= 0)
                        {
                            band = new CInspectraBandWithFunction();
                        }
                        else if (positionNumber >= 0)
                        {
                            band = new CInspectraBandWithPosition();
                        }
                        else
                        {
                            band = new CInspectraBand();
                        }
                        
                        // Set before LoadFromXml so that a value in the file overrides the
                        // profile's event mode.
                        band.EventMode = EventMode; // by default, use the profiles event mode.
                        band.LoadFromXml(bandNode);
                        ProfileBands.Add(band);
                    }
                }
            }
            currentMaximumNumberOfBands = XmlHelper.LoadElementInt(profileNode, @"MaximumNumberOfBands", Math.Max(CurrentMaximumNumberOfBandsDefault, ProfileBands.Count));
        }

        /// <summary>
        /// Changes the names of band place holders in changed band name expressions.
        /// </summary>
        /// <param name="config">configuration with defintion file</param>
        /// <param name="bandNumber1">number of first band</param>
        /// <param name="bandNumber2">number of second band</param>
        private void SwitchBandPlaceholders(IConfig config, int bandNumber1, int bandNumber2)
        {
            var expressionInfos = new List<ExpressionInfo>();
            GetAllExpressionInfos(expressionInfos);

            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            compiler.Profile = this;

            // get band name of both switched bands
            CInspectraBand band1 = GetBand(bandNumber1);
            CInspectraBand band2 = GetBand(bandNumber2);

            // Called after the bands are swapped, so band1 is now the band at slot bandNumber1.
            if (band1 == null || band2 == null) return;

            string bandName1 = band1.BandName;
            string bandName2 = band2.BandName;

            foreach (ExpressionInfo expressionInfo in expressionInfos)
            {
                // Uses compiled state left from earlier, unlike the renumbering path which
                // compiles first; uncompiled expressions are skipped.
                if (expressionInfo.CompiledExpression != null)
                {
                    var placeHolders = new HashSet<string>();
                    expressionInfo.CompiledExpression.GetPlaceholders(placeHolders);
                    bool bReplaced = false;
                    var replacements = new Dictionary<string, string>();
                    foreach (string placeholder in placeHolders)
                    {
                        string bandPlaceholderNew = null;
                        ExpressionInfo eiFound = BandPlaceholderDefinition.ParseExpressionInfo(placeholder, this, out CInspectraBand bandForExpression, out SpecialPlaceholderType specialType, out bool bFlag);
                        if (bandForExpression != null && (eiFound != null || !SpecialPlaceholderDefinition.RequiresExpression(specialType)))
                        {
                            if (!bFlag)
                            {
                                // Each placeholder is checked against both numbers with else-if,
                                // so it changes only once, never back.
                                if (bandForExpression.Number == bandNumber1)
                                {
                                    // A reference to slot 1 is rewritten to slot 2 and takes the
                                    // name of the band that now sits there, so names and numbers
                                    // follow their bands.
                                    bandPlaceholderNew = BandPlaceholderDefinition.ReplaceBandNumberOrNameInBandPlaceholder(placeholder, bandName2, ProfileType, bandNumber2, false);
                                }
                                else if (bandForExpression.Number == bandNumber2)
                                {
                                    bandPlaceholderNew = BandPlaceholderDefinition.ReplaceBandNumberOrNameInBandPlaceholder(placeholder, bandName1, ProfileType, bandNumber1, false);
                                }
                            }
                        }
                        if (bandPlaceholderNew != null)
                        {
                            // replace expression, as placeholder is used
                            string placeholderOld = PlaceholderDefinition.GetPlaceholderStringWithBrackets(placeholder);
                            string placeholderNew = PlaceholderDefinition.GetPlaceholderStringWithBrackets(bandPlaceholderNew);
                            replacements[placeholderOld] = placeholderNew;
                            bReplaced = true;
                        }
                    }
                    // compile new expression if it was replaced somewhere
                    if (bReplaced)
                    {
                        expressionInfo.Expression = ReplacePlaceholdersAtOnce(expressionInfo.Expression, replacements);
                        compiler.CompileExpression(expressionInfo, false, true);
                    }
                }
            }
        }
    }
}
