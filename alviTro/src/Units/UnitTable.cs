/*
 * Keeps a list of unit systems, one flagged as primary, a list of units and a few settings, and
 * saves them as XML or as a zip archive holding that XML in a single entry. Saving goes from
 * SaveToByteArray through SaveToStream and SaveToXmlDocument to SaveToXml, which has each unit
 * system and unit write itself; loading goes back through LoadFromByteArray, LoadFromStream and
 * LoadFromXml. Unit systems are loaded before units because each unit starts on the primary system
 * and resolves its scaled units against the loaded systems. Adding or deleting a unit system also
 * adds or deletes the matching scaled unit on every unit, which keeps the two lists in step.
 */
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace cytaRio.Shared.Units
{
    public class UnitTable
    {
        /// <summary>
        /// Extensions are stored without the leading dot; GetFileName adds it.
        /// </summary>
        public const string FileExtension = "ut";
        public const string FileExtensionCompressed = "utz";
        public const string DefaultUnitTableName = "default";
        /// <summary>
        /// A compressed stream loads only if the archive has an entry with exactly this name;
        /// otherwise LoadFromStream returns false.
        /// </summary>
        private const string ZipFileEntryName = "unitTable.ut";

        /// <summary>
        /// Written as the Version attribute and compared by IsSame; loading keeps the current value
        /// as the fallback when the attribute is read.
        /// </summary>
        private int version;
        private string unitTableName;

        /// <summary>
        /// A new table has one system named "Metric" flagged primary and no units, so IsEmpty is
        /// true and PrimaryUnitSystem is not null.
        /// </summary>
        public UnitTable()
        {
            version = 1;
            UnitSystems = new List<UnitSystem>();
            Units = new List<Unit>();
            var unitSystem = new UnitSystem("Metric");
            unitSystem.PrimaryUnitSystem = true;
            UnitSystems.Add(unitSystem);
            UnitSystemEnabled = false;
            unitTableName = DefaultUnitTableName;
            CheckUnitsSeverity = ValidationSeverity.Warning;
        }

        /// <summary>
        /// Builds new lists filled with each element's Clone result, so adding or removing entries
        /// on the copy leaves the source lists untouched.
        /// </summary>
        private UnitTable(UnitTable other)
        {
            if (other == null) return;
            version = other.version;
            UnitSystems = new List<UnitSystem>();
            foreach (var us in other.UnitSystems)
                UnitSystems.Add(us.Clone());
            Units = new List<Unit>();
            foreach (var unit in other.Units)
                Units.Add(unit.Clone());
            UnitSystemEnabled = other.UnitSystemEnabled;
            unitTableName = other.unitTableName;
            CheckUnitsSeverity = other.CheckUnitsSeverity;
        }

        public List<UnitSystem> UnitSystems { get; set; }
        public List<Unit> Units { get; set; }

        /// <summary>
        /// Returns the first flagged system, or null when none is flagged, for example after
        /// loading XML whose systems carry no primary flag.
        /// </summary>
        public UnitSystem PrimaryUnitSystem => UnitSystems.FirstOrDefault(us => us.PrimaryUnitSystem);
        public bool UnitSystemEnabled { get; set; }

        public string UnitTableName
        {
            get { return unitTableName; }
            set
            {
                // Null or empty names are ignored and the old name kept; LoadFromXml assigns the
                // field directly, so this guard applies only to callers of the property.
                if (string.IsNullOrEmpty(value)) return;
                unitTableName = value;
            }
        }

        /// <summary>
        /// check the units of variables against the unit table and produce warning messages
        /// </summary>
        public ValidationSeverity CheckUnitsSeverity { get; set; }

        public UnitTable Clone()
        {
            return new UnitTable(this);
        }

        /// <summary>
        /// Comparison is by position, so the same systems in another order differ: [Metric,
        /// Imperial] against [Imperial, Metric] returns false.
        /// </summary>
        public bool IsSame(UnitTable other)
        {
            if (other == null) return false;
            if (version != other.version) return false;
            if (UnitSystems.Count != other.UnitSystems.Count) return false;
            for (int i = 0; i < UnitSystems.Count; i++)
            {
                if (!UnitSystems[i].IsSame(other.UnitSystems[i])) return false;
            }

            if (Units.Count != other.Units.Count) return false;
            for (int i = 0; i < Units.Count; i++)
            {
                if (!Units[i].IsSame(other.Units[i])) return false;
            }

            if (UnitSystemEnabled != other.UnitSystemEnabled) return false;
            if (unitTableName != other.unitTableName) return false;
            if (CheckUnitsSeverity != other.CheckUnitsSeverity) return false;
            return true;
        }

        public XmlDocument SaveToXmlDocument()
        {
            XmlDocument dom = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = dom.CreateXmlDeclaration("1.0", "utf-8", null);
            // DocumentElement is still null here, so the declaration becomes the first child and
            // the UnitTable element follows it.
            dom.InsertBefore(xmldecl, dom.DocumentElement);

            SaveToXml(dom);
            return dom;
        }

        /// <summary>
        /// Accepts the document itself or any node that belongs to one; a node with no owner
        /// document writes nothing. The layout is UnitTable with a Version attribute and the
        /// children Settings, UnitSystems and Units.
        /// </summary>
        public void SaveToXml(XmlNode rootNode)
        {
            XmlDocument doc;
            if (rootNode is XmlDocument document)
                doc = document;
            else if (rootNode.OwnerDocument != null)
                doc = rootNode.OwnerDocument;
            else return;

            XmlElement tableNode = doc.CreateElement("UnitTable");
            rootNode.AppendChild(tableNode);

            XmlHelper.WriteAttribute(tableNode, "Version", version);

            XmlElement settingsNode = doc.CreateElement("Settings");
            tableNode.AppendChild(settingsNode);
            XmlHelper.AddElement(settingsNode, "UnitSystemEnabled", UnitSystemEnabled);
            XmlHelper.AddElement(settingsNode, "UnitTableName", unitTableName);
            XmlHelper.AddElementEnum(settingsNode, "CheckUnitsSeverity", CheckUnitsSeverity);

            // The same variable is reused for the UnitSystems and Units container elements.
            settingsNode = doc.CreateElement("UnitSystems");
            tableNode.AppendChild(settingsNode);

            foreach (var us in UnitSystems)
            {
                us.SaveToXml(settingsNode);
            }

            settingsNode = doc.CreateElement("Units");
            tableNode.AppendChild(settingsNode);

            foreach (var unit in Units)
            {
                unit.SaveToXml(settingsNode);
            }
        }

        /// <summary>
        /// Expects the node passed in to have a UnitTable child, so passing the UnitTable element
        /// itself returns false; the result is false only when the input or that child is missing.
        /// </summary>
        public bool LoadFromXml(XmlNode xmlIn)
        {
            if (xmlIn == null) return false;
            xmlIn = xmlIn["UnitTable"];
            if (xmlIn == null)
                return false;

            version = XmlHelper.LoadAttributeInt(xmlIn, "Version", version);

            // Both lists are cleared even when their container element is absent, which replaces
            // the constructor's Metric system and can leave PrimaryUnitSystem null.
            UnitSystems.Clear();
            var unitSystemsXml = xmlIn["UnitSystems"]?.ChildNodes;
            if (unitSystemsXml != null)
                foreach (XmlNode node in unitSystemsXml)
                {
                    UnitSystem us = new UnitSystem();
                    us.LoadFromXml(node);
                    UnitSystems.Add(us);
                }

            Units.Clear();
            var unitsXml = xmlIn["Units"]?.ChildNodes;
            if (unitsXml != null)
                foreach (XmlNode node in unitsXml)
                {
                    Unit unit = new Unit();
                    // Each unit starts on the primary system and resolves against the systems
                    // loaded just above, which is why systems are read before units.
                    unit.UnitSystem = PrimaryUnitSystem;
                    unit.LoadFromXml(node, UnitSystems);
                    Units.Add(unit);
                }

            // Settings are read last, and each helper gets the current value as its fallback.
            var settingsNode = xmlIn["Settings"];
            if (settingsNode != null)
            {
                UnitSystemEnabled = XmlHelper.LoadElementBool(settingsNode, "UnitSystemEnabled", UnitSystemEnabled);
                unitTableName = XmlHelper.LoadElementString(settingsNode, "UnitTableName", unitTableName);
                CheckUnitsSeverity = XmlHelper.LoadElementEnum(settingsNode, "CheckUnitsSeverity", CheckUnitsSeverity);
            }

            return true;
        }

        public static UnitTable LoadDefaultUnitTable()
        {
            UnitTable unitTable = new UnitTable();
            const string resourceName = "cytaRio.Shared.Units.default_unit_table.ut";
            using (var fileStream = typeof(UnitTable).Assembly.GetManifestResourceStream(resourceName))
            {
                // The embedded resource is plain XML, so it is read uncompressed; if it has no
                // UnitTable element, LoadFromXml returns false before changing anything and the
                // table keeps the constructor's defaults.
                unitTable.LoadFromStream(fileStream, false);
            }

            return unitTable;
        }

        public List<string> GetUnitSystemNames()
        {
            List<string> unitSystemNames = new List<string>(UnitSystems.Count);
            foreach (var unitSystem in UnitSystems)
            {
                unitSystemNames.Add(unitSystem.Name);
            }

            return unitSystemNames;
        }

        /// <summary>
        /// Gives every existing unit a scaled unit for the new system; names are not checked here,
        /// though ImportUnitTable skips existing names before calling this.
        /// </summary>
        public void AddUnitSystem(UnitSystem unitSystem)
        {
            if (unitSystem == null) return;
            UnitSystems.Add(unitSystem);
            foreach (var unit in Units)
            {
                unit.AddScaledUnit(unitSystem);
            }
        }

        public void DeleteUnitSystem(UnitSystem unitSystem)
        {
            if (unitSystem == null) return;
            // Matches by name and removes only the last match, scanning from the end.
            for (int i = UnitSystems.Count - 1; i >= 0; i--)
            {
                if (UnitSystems[i].Name == unitSystem.Name)
                {
                    UnitSystems.RemoveAt(i);
                    break;
                }
            }

            foreach (var unit in Units)
            {
                unit.DeleteScaledUnit(unitSystem);
            }

            // Runs after the scaled units are removed so each unit refreshes its ids from what
            // remains.
            UpdateUnitIds(); 
        }

        public UnitSystem GetUnitSystem(string unitSystemName)
        {
            if (string.IsNullOrEmpty(unitSystemName)) return null;
            return UnitSystems.FirstOrDefault(us => us.Name == unitSystemName);
        }

        public void FilterUnitSystems(List<UnitSystem> unitSystemsToFilter)
        {
            // Iterates a snapshot because DeleteUnitSystem removes from UnitSystems, and changing
            // a list while enumerating it throws. The primary system is always kept: with Metric
            // (primary), Imperial and US and a filter of [US], only Imperial is removed.
            foreach (var unitSystem in UnitSystems.ToList())
            {
                if (!unitSystemsToFilter.Any(us => us.Name == unitSystem.Name) && !unitSystem.PrimaryUnitSystem)
                {
                    DeleteUnitSystem(unitSystem);
                }
            }
        }

        public Unit AddUnit(Unit importedUnit = null)
        {
            // The new unit takes four descriptive fields from the imported unit but not its scaled
            // units; an empty scaled unit is created for every non-primary system, and
            // ImportUnitTable then fills in the values.
            var unit = new Unit();
            unit.UnitSystem = PrimaryUnitSystem;
            if (importedUnit != null)
            {
                unit.Name = importedUnit.Name;
                unit.Abbreviation = importedUnit.Abbreviation;
                unit.Category = importedUnit.Category;
                unit.Description = importedUnit.Description;
            }

            var unitSystems = UnitSystems.Where(us => !us.PrimaryUnitSystem).ToList();
            unit.AddScaledUnits(unitSystems);
            Units.Add(unit);
            return unit;
        }

        /// <summary>
        /// get the active unit that contains the given unit id
        /// </summary>
        public Unit GetUnitByUnitId(string unitId)
        {
            // Skips inactive units and returns the first match in list order.
            foreach (var unit in Units)
            {
                if (unit.Active && unit.ContainsUnitId(unitId))
                    return unit;
            }

            return null;
        }

        private Unit GetUnit(string name, string abbreviation)
        {
            // Matches on name and abbreviation only; category is not compared.
            return Units.FirstOrDefault(u => u.Name == name && u.Abbreviation == abbreviation);
        }

        public List<string> GetValidUnitIds()
        {
            List<string> unitIds = new List<string>();
            foreach (var unit in Units)
            {
                if (unit.Active)
                    unitIds.AddRange(unit.GetUnitIds());
            }

            // Several units can yield the same id, so duplicates are removed.
            unitIds = unitIds.Distinct().ToList();
            return unitIds;
        }

        public bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;
            // Only duplicate ids among active units make the table invalid.
            var result = GetInvalidUnitIds(Units);

            bool valid = result.Count == 0;
            if (!valid)
            {
                errorMessage = Properties.Resources.UnitTableInvalid_DuplicateUnitIds;
            }

            return valid;
        }

        /// <summary>
        /// Checks if the given list of units contains any duplicates unit id.
        /// The unit id is made up of the name + abbreviation + category from the units.
        /// </summary>
        public static List<string> GetInvalidUnitIds(List<Unit> units)
        {
            List<string> unitIds = new List<string>();
            foreach (var unit in units)
            {
                if (unit.Active)
                    unitIds.AddRange(unit.GetUnitIds().Distinct());
            }

            return unitIds.GroupBy(x => x).Where(g => g.Count() > 1).Select(y => y.Key).ToList();
        }

        public void ImportUnitTable(UnitTable unitTableToImport)
        {
            // Nothing is imported unless both primary systems have the same name.
            if (PrimaryUnitSystem.Name != unitTableToImport.PrimaryUnitSystem.Name)
                return;

            foreach (var unitSystem in unitTableToImport.UnitSystems)
            {
                // Primary and already-known systems are skipped; the others are added as the same
                // instances, so both tables share those objects.
                if (unitSystem.PrimaryUnitSystem || GetUnitSystem(unitSystem.Name) != null)
                    continue;

                AddUnitSystem(unitSystem);
            }

            foreach (var unitToImport in unitTableToImport.Units)
            {
                // Systems are imported first so that AddUnit creates scaled entries for them too;
                // existing units are matched by name and abbreviation.
                var unit = GetUnit(unitToImport.Name, unitToImport.Abbreviation);
                if (unit == null)
                {
                    unit = AddUnit(unitToImport);
                }

                foreach (var scaledUnit in unitToImport.ScaledUnits)
                {
                    // Scaled units whose system has no counterpart in this unit are skipped;
                    // matched ones are overwritten.
                    var scaled = unit.GetScaledUnit(scaledUnit.UnitSystem);
                    if (scaled != null)
                    {
                        scaled.Abbreviation = scaledUnit.Abbreviation;
                        scaled.ScalingFactor = scaledUnit.ScalingFactor;
                        scaled.ScalingOffset = scaledUnit.ScalingOffset;
                    }
                }
            }
        }

        public bool IsEmpty()
        {
            // Empty means at most one system and no units, which is the state a new table starts
            // in.
            if (UnitSystems.Count > 1)
                return false;
            if (Units.Count > 0)
                return false;
            return true;
        }

        public void UpdateUnitIds()
        {
            foreach (var unit in Units)
            {
                unit.UpdateUnitIds();
            }
        }

        /// <summary>
        /// from a unit id (name + abbreviation + category) get the abbreviation from the unit
        /// if no unit was found it returns the original unit id
        /// </summary>
        public string GetAbbreviationByUnitId(string unitId)
        {
            foreach (var unit in Units)
            {
                // The first unit that recognises the id wins; an unknown id is returned unchanged
                // so callers can still show something.
                if (unit.TryGetAbbreviation(unitId, out var abbreviation))
                    return abbreviation;
            }

            return unitId;
        }

        public string GetFileName(bool compressed)
        {
            // With the default name and compressed true, this gives "default.utz".
            return unitTableName + "." + (compressed ? FileExtensionCompressed : FileExtension);
        }

        public bool LoadFromStream(Stream stream, bool compressed)
        {
            if (compressed)
            {
                // leaveOpen is true, so the caller's stream stays open after the archive is
                // disposed.
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
                {
                    ZipArchiveEntry xmlFile = zip.GetEntry(ZipFileEntryName);
                    if (xmlFile == null)
                        return false;

                    using (Stream input = xmlFile.Open())
                    {
                        XmlDocument xml = new XmlDocument();
                        xml.Load(input);
                        return LoadFromXml(xml);
                    }
                }
            }
            else
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(stream);
                return LoadFromXml(xml);
            }
        }

        public void SaveToStream(Stream stream, bool compressed)
        {
            if (compressed)
            {
                // The XML is written to memory first, then copied into a new zip entry.
                using (Stream fileStream = new MemoryStream())
                {
                    XmlDocument xml = SaveToXmlDocument();
                    xml.Save(fileStream);

                    // Disposing the archive finishes the zip, so the output stream is complete
                    // only after this block ends.
                    using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    {
                        using (Stream output = zip.CreateEntry(ZipFileEntryName).Open())
                        {
                            // copy to output stream
                            fileStream.Seek(0, SeekOrigin.Begin);
                            // Save leaves the memory stream at its end, so without the rewind
                            // above CopyTo would copy nothing.
                            fileStream.CopyTo(output);
                        }
                    }
                }
            }
            else
            {
                XmlDocument xml = SaveToXmlDocument();
                xml.Save(stream);
            }
        }

        public static bool IsCompressedFile(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // The comparison ignores case, so "Table.UTZ" counts as compressed.
            return extension.ToLowerInvariant() == ".utz";
        }

        public void LoadFromByteArray(byte[] data, bool compressed)
        {
            // Null or empty data leaves the table unchanged, and the load result is not returned.
            if (data == null || data.Length == 0) return;
            using (Stream stream = new MemoryStream(data))
            {
                LoadFromStream(stream, compressed);
            }
        }

        public void SaveToByteArray(out byte[] data, bool compressed)
        {
            data = null;
            using (MemoryStream stream = new MemoryStream())
            {
                SaveToStream(stream, compressed);
                // By now SaveToStream has disposed the archive, so the bytes hold a complete zip
                // when compressed.
                data = stream.ToArray();
            }
        }
    }
}
