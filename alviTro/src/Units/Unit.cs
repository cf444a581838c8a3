/*
 * Models a measurement unit with a name, abbreviation, category and optional unit system, plus a
 * list of ScaledUnits that give its abbreviation and linear scaling in other systems. Changing the
 * name or abbreviation here, or the abbreviation or scaling of a ScaledUnit, runs UpdateUnitIds,
 * which rebuilds the unit's own id and every scaled unit's id so that they stay distinguishable.
 * Lookups by id check the unit's own id before its scaled units, in list order.
 * CalculateFactorAndOffset turns the stored scalings into a conversion between two systems, with
 * the primary system as the pivot.
 */
using System.Linq;

namespace cytaRio.Shared.Units
{
    public class Unit
    {
        private string name;
        private string abbreviation;

        public Unit()
        {
            this.UnitSystem = null;
            this.name = string.Empty;
            this.abbreviation = string.Empty;
            this.UnitId = string.Empty;
            this.Category = UnitCategory.General;
            this.Description = string.Empty;
            this.Active = true;
            this.ScaledUnits = new global::System.Collections.Generic.List<ScaledUnit>();
        }

        /// <summary>
        /// Deep copy: each scaled unit is cloned with this new Unit as its owner, so later edits to
        /// the clone's scaled units recompute the clone's ids and leave the source untouched. Ids
        /// are copied, not recomputed.
        /// </summary>
        private Unit(Unit other)
        {
            if (other == null)
            {
                return;
            }

            this.UnitSystem = other.UnitSystem?.Clone();
            this.name = other.name;
            this.abbreviation = other.abbreviation;
            this.UnitId = other.UnitId;
            this.Category = other.Category;
            this.Description = other.Description;
            this.Active = other.Active;
            this.ScaledUnits = new global::System.Collections.Generic.List<ScaledUnit>();
            foreach (ScaledUnit otherScaledUnit in other.ScaledUnits)
            {
                this.ScaledUnits.Add(otherScaledUnit.Clone(this));
            }
        }

        public UnitSystem UnitSystem { get; set; }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                // Recomputes every id, since the name appears in the unit's own id and in each
                // scaled unit's id.
                this.UpdateUnitIds();
            }
        }

        public string Abbreviation
        {
            get
            {
                return this.abbreviation;
            }

            set
            {
                this.abbreviation = value;
                this.UpdateUnitIds();
            }
        }

        public string UnitId { get; private set; }

        public UnitCategory Category { get; set; }

        public string Description { get; set; }

        public bool Active { get; set; }

        public global::System.Collections.Generic.List<ScaledUnit> ScaledUnits { get; set; }

        public Unit Clone()
        {
            return new Unit(this);
        }

        /// <summary>
        /// Compares values, not references; the unit's own UnitId is not checked, because it
        /// follows from the name and abbreviation compared below.
        /// </summary>
        public bool IsSame(Unit other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.UnitSystem == null ? other.UnitSystem != null : !this.UnitSystem.IsSame(other.UnitSystem))
            {
                return false;
            }

            if (this.name != other.name)
            {
                return false;
            }

            if (this.abbreviation != other.abbreviation)
            {
                return false;
            }

            if (this.Category != other.Category)
            {
                return false;
            }

            if (this.Description != other.Description)
            {
                return false;
            }

            if (this.Active != other.Active)
            {
                return false;
            }

            if (this.ScaledUnits.Count != other.ScaledUnits.Count)
            {
                return false;
            }

            // Scaled units are compared by position, so the same scaled units in a different order
            // count as different.
            for (int i = 0; i < this.ScaledUnits.Count; i++)
            {
                if (!this.ScaledUnits[i].IsSame(other.ScaledUnits[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public void SaveToXml(global::System.Xml.XmlNode rootNode)
        {
            // Accepts either the XmlDocument itself or any node inside one; when neither yields a
            // document, nothing is written.
            global::System.Xml.XmlDocument doc = rootNode as global::System.Xml.XmlDocument;
            if (doc == null)
            {
                doc = rootNode.OwnerDocument;
            }
            if (doc == null)
            {
                return;
            }

            global::System.Xml.XmlElement unitNode = doc.CreateElement("Unit");
            rootNode.AppendChild(unitNode);

            global::qualelia.Utility.XmlHelper.AddElement(unitNode, "Name", this.name);
            global::qualelia.Utility.XmlHelper.AddElement(unitNode, "Abbreviation", this.abbreviation);
            global::qualelia.Utility.XmlHelper.AddElementEnum<UnitCategory>(unitNode, "Category", this.Category);
            global::qualelia.Utility.XmlHelper.AddElement(unitNode, "Description", this.Description);
            // UnitId is written, but LoadFromXml does not read it and recomputes the ids after
            // loading.
            global::qualelia.Utility.XmlHelper.AddElement(unitNode, "UnitId", this.UnitId);
            global::qualelia.Utility.XmlHelper.AddElement(unitNode, "Active", this.Active);

            global::System.Xml.XmlElement scaledUnitsNode = doc.CreateElement("ScaledUnits");
            unitNode.AppendChild(scaledUnitsNode);

            // All scaled units go under a single ScaledUnits element, which LoadFromXml reads back
            // child by child.
            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                scaledUnit.SaveToXml(doc, scaledUnitsNode);
            }
        }

        public void LoadFromXml(global::System.Xml.XmlNode xmlIn, global::System.Collections.Generic.List<UnitSystem> unitSystems)
        {
            // Fields are assigned directly rather than through the Name and Abbreviation setters,
            // so UpdateUnitIds runs once at the end instead of against a half-loaded list.
            this.name = global::qualelia.Utility.XmlHelper.LoadElementString(xmlIn, "Name", this.name);
            this.abbreviation = global::qualelia.Utility.XmlHelper.LoadElementString(xmlIn, "Abbreviation", this.abbreviation);
            // Category alone is given the fixed UnitCategory.None rather than its current value,
            // while the constructor starts it at General.
            this.Category = global::qualelia.Utility.XmlHelper.LoadElementEnum<UnitCategory>(xmlIn, "Category", UnitCategory.None);
            this.Description = global::qualelia.Utility.XmlHelper.LoadElementString(xmlIn, "Description", this.Description);
            this.Active = global::qualelia.Utility.XmlHelper.LoadElementBool(xmlIn, "Active", this.Active);

            // Existing scaled units are dropped first; if the ScaledUnits element is missing, the
            // list stays empty.
            this.ScaledUnits.Clear();
            global::System.Xml.XmlNodeList scaledUnitNodes = xmlIn["ScaledUnits"]?.ChildNodes;
            if (scaledUnitNodes != null)
            {
                foreach (global::System.Xml.XmlNode scaledUnitNode in scaledUnitNodes)
                {
                    // Each new scaled unit starts with identity scaling and a null system before
                    // its own LoadFromXml fills it.
                    ScaledUnit scaledUnit = new ScaledUnit(this);
                    scaledUnit.LoadFromXml(scaledUnitNode, unitSystems);
                    this.ScaledUnits.Add(scaledUnit);
                }
            }

            // Must run after every scaled unit exists, because each id depends on the other scaled
            // units that share its abbreviation.
            this.UpdateUnitIds();
        }

        /// <summary>
        /// Every non-null system gets a new scaled unit, even a system that is already present.
        /// </summary>
        public void AddScaledUnits(global::System.Collections.Generic.List<UnitSystem> unitSystems)
        {
            if (unitSystems == null)
            {
                return;
            }

            foreach (UnitSystem unitSystem in unitSystems)
            {
                this.AddScaledUnit(unitSystem);
            }
        }

        public void AddScaledUnit(UnitSystem unitSystem)
        {
            if (unitSystem == null)
            {
                return;
            }

            ScaledUnit scaledUnit = new ScaledUnit(unitSystem, this);
            // The scaled unit is added to the list before its abbreviation is set, so the
            // UpdateUnitIds call made by the Abbreviation setter already counts it among its
            // siblings.
            this.ScaledUnits.Add(scaledUnit);
            scaledUnit.Abbreviation = this.abbreviation;
        }

        public void DeleteScaledUnit(UnitSystem unitSystem)
        {
            if (unitSystem == null)
            {
                return;
            }

            // Walks backward so RemoveAt does not shift entries still to be checked. Every scaled
            // unit whose system has the same name is removed, and ids are not recomputed here.
            for (int i = this.ScaledUnits.Count - 1; i >= 0; i--)
            {
                if (this.ScaledUnits[i].UnitSystem.Name == unitSystem.Name)
                {
                    this.ScaledUnits.RemoveAt(i);
                }
            }
        }

        public ScaledUnit GetScaledUnit(UnitSystem unitSystem)
        {
            if (unitSystem == null)
            {
                return null;
            }

            // Matches by system name, not by instance, and returns the first match or null.
            return this.ScaledUnits.FirstOrDefault(su => su.UnitSystem.Name == unitSystem.Name);
        }

        public global::System.Collections.Generic.List<UnitSystem> GetScaledUnitSystems()
        {
            // UnitSystem does not override equality, so the set removes only repeats of the same
            // instance, and the order of the returned list is not guaranteed.
            global::System.Collections.Generic.HashSet<UnitSystem> result = new global::System.Collections.Generic.HashSet<UnitSystem>();
            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                result.Add(scaledUnit.UnitSystem);
            }

            return result.ToList();
        }

        public global::System.Collections.Generic.List<string> GetUnitIds()
        {
            global::System.Collections.Generic.List<string> result = new global::System.Collections.Generic.List<string>();

            // The unit's own id is included only when non-empty, whereas scaled unit ids are added
            // as they are, even when empty.
            if (!string.IsNullOrEmpty(this.UnitId))
            {
                result.Add(this.UnitId);
            }

            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                result.Add(scaledUnit.UnitId);
            }

            return result;
        }

        public bool ContainsUnitId(string unitId)
        {
            if (string.IsNullOrEmpty(unitId))
            {
                return false;
            }

            if (this.UnitId == unitId)
            {
                return true;
            }

            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                if (scaledUnit.UnitId == unitId)
                {
                    return true;
                }
            }

            return false;
        }

        public void UpdateUnitIds()
        {
            // The unit's own id never carries a system name.
            this.UnitId = CreateUnitId(this.name, this.abbreviation);
            // Grouping by abbreviation gathers the scaled units that could end up with identical
            // ids.
            var groups = this.ScaledUnits.GroupBy(x => x.Abbreviation);
            foreach (global::System.Linq.IGrouping<string, ScaledUnit> group in groups)
            {
                bool isNameRequired = group.Count() > 1;
                foreach (ScaledUnit scaledUnit in group)
                {
                    bool addUnitSystem = false;
                    if (isNameRequired)
                    {
                        // In a shared group, a system name is added when any other member scales
                        // differently. Example: unit "Meter" with scaled units "m" in system A
                        // (factor 1) and system B (factor 2) gives "m (Meter) [A]" and "m (Meter)
                        // [B]"; had both used factor 1, both would be "m (Meter)".
                        addUnitSystem = group.Any(su => (su != scaledUnit) && !((su.ScalingFactor == scaledUnit.ScalingFactor) && (su.ScalingOffset == scaledUnit.ScalingOffset)));
                    }
                    else if (scaledUnit.Abbreviation == this.abbreviation)
                    {
                        // A lone scaled unit that reuses the unit's own abbreviation gets the
                        // system name only when its scaling is not the identity, since otherwise
                        // its id would equal the base id. A lone scaled unit with a different
                        // abbreviation never gets it.
                        addUnitSystem = (scaledUnit.ScalingFactor != 1d) || (scaledUnit.ScalingOffset != 0d);
                    }

                    scaledUnit.UpdateUnitId(addUnitSystem);
                }
            }
        }

        /// <summary>
        /// Create Unit Id from unit name, abbreviation and unit system name
        /// </summary>
        public static string CreateUnitId(string unitName, string abbreviation, string unitSystemName = null)
        {
            // An empty abbreviation yields an empty id whatever the name or system. With no name,
            // only the system bracket is added, e.g. "m [Metric]".
            if (string.IsNullOrEmpty(abbreviation))
            {
                return string.Empty;
            }

            global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder();
            builder.Append(abbreviation);
            if (!string.IsNullOrEmpty(unitName))
            {
                builder.Append(" (" + unitName + ")");
            }

            if (!string.IsNullOrEmpty(unitSystemName))
            {
                builder.Append(" [" + unitSystemName + "]");
            }

            return builder.ToString();
        }

        public UnitSystem GetUnitSystemByUnitId(string unitId)
        {
            if (string.IsNullOrEmpty(unitId))
            {
                return null;
            }

            // The base id maps to the unit's own system, which may be null; null is also returned
            // when no id matches.
            if (this.UnitId == unitId)
            {
                return this.UnitSystem;
            }

            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                if (scaledUnit.UnitId == unitId)
                {
                    return scaledUnit.UnitSystem;
                }
            }

            return null;
        }

        public string GetAbbreviationByUnitSystem(UnitSystem unitSystem)
        {
            if (unitSystem == null)
            {
                return null;
            }

            // Unlike GetScaledUnit, this compares system instances rather than names, so a cloned
            // system with the same name does not match.
            if (this.UnitSystem == unitSystem)
            {
                return abbreviation;
            }

            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                if (scaledUnit.UnitSystem == unitSystem)
                {
                    return scaledUnit.Abbreviation;
                }
            }

            return null;
        }

        public bool TryGetAbbreviation(string unitId, out string abbreviation)
        {
            abbreviation = null;
            if (string.IsNullOrEmpty(unitId))
            {
                return false;
            }

            // The base id is checked before the scaled units; on failure the out value stays null.
            if (this.UnitId == unitId)
            {
                abbreviation = this.abbreviation;
                return true;
            }

            foreach (ScaledUnit scaledUnit in this.ScaledUnits)
            {
                if (scaledUnit.UnitId == unitId)
                {
                    abbreviation = scaledUnit.Abbreviation;
                    return true;
                }
            }

            return false;
        }

        public void CalculateFactorAndOffset(UnitSystem sourceUnitSystem, UnitSystem targetUnitSystem, out double factor, out double offset)
        {
            // double.MinValue in both outputs signals that no conversion was found, because a
            // system was null or a scaled unit was missing.
            factor = double.MinValue;
            offset = double.MinValue;
            if (sourceUnitSystem == null || targetUnitSystem == null)
            {
                return;
            }

            // Scaled values follow scaled = primary * factor + offset, so coming from the primary
            // system the target's own factor and offset apply directly. This branch is also taken
            // when both systems are primary.
            if (sourceUnitSystem.PrimaryUnitSystem)
            {
                ScaledUnit targetScaledUnit = this.GetScaledUnit(targetUnitSystem);
                if (targetScaledUnit == null)
                {
                    return;
                }

                factor = targetScaledUnit.ScalingFactor;
                offset = targetScaledUnit.ScalingOffset;
            }
            else if (targetUnitSystem.PrimaryUnitSystem)
            {
                ScaledUnit sourceScaledUnit = this.GetScaledUnit(sourceUnitSystem);
                if (sourceScaledUnit == null)
                {
                    return;
                }

                // Inverts scaled = primary * f + o into primary = scaled / f - o / f. Example: f =
                // 2, o = 1 gives factor 0.5 and offset -0.5.
                factor = 1d / sourceScaledUnit.ScalingFactor;
                offset = -1d * (sourceScaledUnit.ScalingOffset / sourceScaledUnit.ScalingFactor);
            }
            else
            {
                // Neither system is primary, so this composes source to primary with primary to
                // target; both scaled units must exist. Example with
                // source f = 2, o = 1 and target f = 4, o = 3: factor = 2 and offset = -1 * 2 + 3
                // = 1.
                ScaledUnit sourceScaledUnit = this.GetScaledUnit(sourceUnitSystem);
                ScaledUnit targetScaledUnit = this.GetScaledUnit(targetUnitSystem);
                if (sourceScaledUnit == null || targetScaledUnit == null)
                {
                    return;
                }

                factor = targetScaledUnit.ScalingFactor / sourceScaledUnit.ScalingFactor;
                offset = -1d * sourceScaledUnit.ScalingOffset * (targetScaledUnit.ScalingFactor / sourceScaledUnit.ScalingFactor) + targetScaledUnit.ScalingOffset;
            }
        }
    }
}
