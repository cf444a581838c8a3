using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared
{
    /// <summary>
    /// One row of an import list: a loaded element, whether to import it, the name to give it
    /// and the name of its protection scheme.
    /// </summary>
    public class ImportElementViewObject
    {
        public ImportElementViewObject(CLoadedElement loadedElement) : this(loadedElement, null) { }

        public ImportElementViewObject(CLoadedElement loadedElement, CProtectionScheme scheme)
        {
            LoadedProfileFromTextFile = loadedElement;
            Scheme = scheme;
            Import = true;
            NewName = loadedElement.Element.Name;
        }

        public CLoadedElement LoadedProfileFromTextFile { get; }

        public CProtectionScheme Scheme { get; }

        public bool Import { get; set; }

        public string NewName { get; set; }

        public int Id => LoadedProfileFromTextFile.Index;

        public string Name => LoadedProfileFromTextFile.Element.Name;

        public ProtectionElementType Type => LoadedProfileFromTextFile.Element.ProtectionType;

        public string SchemeName => Scheme?.Name ?? string.Empty;

        /// <summary>Gives the loaded element the name chosen for it.</summary>
        public void ApplyNameChange()
        {
            if (!string.IsNullOrEmpty(NewName))
                LoadedProfileFromTextFile.Element.Name = NewName;
        }
    }
}
