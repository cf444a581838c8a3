/*
 * Merges elements read from a text file into an existing protection manager, resolving name
 * clashes through a callback supplied by the caller. A temporary manager holds the loaded elements
 * and supplies their schemes, and the existing manager receives the imported or replaced elements.
 * Import walks the checked entries and optionally converts each element to ConversionTarget. It
 * then looks for a same-type element with the entry's new name and acts on the chosen resolution.
 * After the loop, names are made distinct per protection type across the existing manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;

namespace cytaRio.Shared
{
    public class IOImporter
    {
        /// <summary>
        /// Passed unchanged as the third argument of every ConflictResolution call.
        /// </summary>
        private readonly object conflictResolutionContext;
        private readonly IProtectionManager existingProtectionManager;
        private readonly IProtectionManager temporaryElementsManager;
        
        public IOImporter(IProtectionManager protectionManager, IProtectionManager temporaryManager, object conflictResolutionContext)
        {
            existingProtectionManager = protectionManager;
            temporaryElementsManager = temporaryManager;
            this.conflictResolutionContext = conflictResolutionContext;
            // _None_ means that no conversion is attempted.
            ConversionTarget = ProtectionElementType._None_;
        }
        
        /// <summary>
        /// Set from the first entry that reaches the end of the loop, including a Merge entry, and
        /// never cleared by later Import calls.
        /// </summary>
        public IProtectableElement FirstLoadedElement { get; private set; }

        /// <summary>
        /// Called only when a same-type element with the new name exists; if the delegate is null,
        /// the entry is skipped.
        /// </summary>
        public Func<IProtectableElement, ImportElementViewObject, object, ImportConflictResolution> ConflictResolution;

        public ProtectionElementType ConversionTarget;

        /// <summary>
        /// Returns false on Cancel, on a failed conversion, or when no entry was either imported or
        /// skipped, for example when none is checked or all are merged. Entries handled before a
        /// Cancel stay in the existing manager.
        /// </summary>
        public bool Import(IList<ImportElementViewObject> importElements)
        {
            bool anyImportSucceeded = false;
            bool anySkip = false;

            foreach (ImportElementViewObject element in importElements)
            {
                if (!element.Import)
                    continue;

                // The rename is applied first, because the clash lookup below uses NewName.
                element.ApplyNameChange();

                IProtectableElement elementToCheckConflictsFor = element.LoadedProfileFromTextFile.Element;

                if (ConversionTarget != ProtectionElementType._None_)
                {
                    // A failed conversion aborts the whole import. The converted object replaces
                    // the loaded element from here on, except for the scheme lookup.
                    if (!Convert(elementToCheckConflictsFor, ConversionTarget, out elementToCheckConflictsFor))
                        return false;
                }

                ProtectionElementType elementType = elementToCheckConflictsFor.ProtectionType;
                // Uses the type of the element after conversion, so a converted entry is checked
                // against elements of the target type.
                IProtectableElement existingElement =
                    existingProtectionManager.GetElement(elementType, element.NewName);

                ImportConflictResolution resolution = ImportConflictResolution.None;
                if (existingElement != null)
                    resolution = ConflictResolution?.Invoke(existingElement, element, conflictResolutionContext) ?? ImportConflictResolution.Skip;

                if (resolution == ImportConflictResolution.Cancel)
                    return false;

                if (resolution == ImportConflictResolution.Skip)
                {
                    element.Import = false;
                    anySkip = true;
                    continue;
                }

                CProtectionScheme elementScheme;
                // The scheme is looked up on the loaded element, because a conversion may have
                // produced a new instance that the temporary manager does not know.
                temporaryElementsManager.GetProtectedElements().TryGetValue(element.LoadedProfileFromTextFile.Element, out elementScheme);

                if (resolution == ImportConflictResolution.None)
                {
                    anyImportSucceeded = true;
                    if (elementScheme != null)
                        existingProtectionManager.AddProtectedElement(elementToCheckConflictsFor, elementScheme);
                    else
                        existingProtectionManager.AddProtectableElementWithoutScheme(elementToCheckConflictsFor);
                }
                else if (resolution == ImportConflictResolution.Replace)
                {
                    // reset protection levels
                    XmlDocument doc = new XmlDocument();
                    // Copying through XML keeps the existing instance, so references to it stay
                    // valid while its content becomes the imported one. Its protection is reset,
                    // and its scheme is replaced by the imported element's scheme or removed.
                    XmlElement temp = elementToCheckConflictsFor.SaveToXml(doc);
                    existingElement.LoadFromXml(temp);
                    existingElement.Unlocked = false;
                    existingProtectionManager.RemoveProtectedElement(existingElement);
                    if (elementScheme != null)
                        existingProtectionManager.AddProtectedElement(existingElement, elementScheme);
                    else
                        existingProtectionManager.AddProtectableElementWithoutScheme(existingElement);
                    anyImportSucceeded = true;
                }
                else if (resolution == ImportConflictResolution.AddWithNewNumber ||
                    resolution == ImportConflictResolution.AddWithOldNumber)
                {
                    // The unique name is derived from the existing element's name among elements
                    // of its type. AddWithNewNumber gives it to the imported element and
                    // AddWithOldNumber to the existing one, and the imported element always gets a
                    // new identifier.
                    string newName = ProfileBase.GetUniqueName(
                        existingProtectionManager.GetProtectableElements(existingElement.ProtectionType),
                        existingElement.Name, "");
                    elementToCheckConflictsFor.Identifier = Guid.NewGuid();
                    if (resolution == ImportConflictResolution.AddWithNewNumber)
                        elementToCheckConflictsFor.Name = newName;
                    else
                        existingElement.Name = newName;
                    if (elementScheme != null)
                        existingProtectionManager.AddProtectedElement(elementToCheckConflictsFor, elementScheme);
                    else
                        existingProtectionManager.AddProtectableElementWithoutScheme(elementToCheckConflictsFor);
                    anyImportSucceeded = true;
                }
                else if (resolution == ImportConflictResolution.Merge)
                {
                    // Merge acts only when the existing element is a spectrum profile and the
                    // loaded entry is a loaded spectrum profile; otherwise nothing changes, and
                    // the entry does not count as imported.
                    InspectraSpectrumProfile profile = existingElement as InspectraSpectrumProfile;

                    if (profile != null)
                    {
                        CLoadedInspectraSpectrumProfile loadedSpectrum = element.LoadedProfileFromTextFile as CLoadedInspectraSpectrumProfile;

                        loadedSpectrum?.ApplyToProfile(null, profile);
                    }
                }

                if (FirstLoadedElement == null) FirstLoadedElement = elementToCheckConflictsFor;
            }

            if (!anySkip && !anyImportSucceeded) return false;

            // Runs over every element in the existing manager, not just the imported ones.
            ProfileBase.ApplyDifferentNamesPerProtectionType(existingProtectionManager.GetProtectableElements());
            return true;
        }

        /// <summary>
        /// Returns the same instance when the type already matches. Only spectrum and snapshot
        /// spectrum profiles convert into each other, each time into a new object. Null and any
        /// other pair return false.
        /// </summary>
        private static bool Convert(IProtectableElement element, ProtectionElementType targetType, out IProtectableElement converted)
        {
            converted = null;
            if (element == null)
                return false;
            if (element.ProtectionType == targetType)
            {
                converted = element;
                return true;
            }
            if (targetType == ProtectionElementType._SnapshotSpectrumProfile_)
            {
                if (element.ProtectionType == ProtectionElementType._InspectraSpectrumProfile_)
                {
                    converted = new SnapshotInspectraSpectrumProfile(element as InspectraSpectrumProfile);
                    return true;
                }
            }
            else if (targetType == ProtectionElementType._InspectraSpectrumProfile_)
            {
                if (element.ProtectionType == ProtectionElementType._SnapshotSpectrumProfile_)
                {
                    converted = new InspectraSpectrumProfile(element as SnapshotInspectraSpectrumProfile);
                    return true;
                }
            }
            return false;
        }
    }
}
