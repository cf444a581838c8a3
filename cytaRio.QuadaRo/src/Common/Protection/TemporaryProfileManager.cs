using System.Collections.Generic;
using System.Linq;
using cytaRio.Pdp;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Common.Protection
{
    /// <summary>
    /// The invisible container an import file is read into: it keeps every loaded element (with or
    /// without scheme) so that the import form can list them before anything reaches the configuration.
    /// </summary>
    public class TemporaryProfileManager : CProtectedElementsOnlyProtectionManager
    {
        public List<IProtectableElement> LoadedElements => elements;

        public Dictionary<IProtectableElement, CProtectionScheme> ProtectedElements => protectedElements;

        public override void AddProtectableElementWithoutScheme(IProtectableElement element)
        {
            if (!elements.Contains(element))
                elements.Add(element);
        }

        /// <summary>
        /// The loaded elements of the given types (all with null); protected ones only when allowed.
        /// </summary>
        public List<CLoadedElement> LoadElements(bool bAllowProtectedElements, List<ProtectionElementType> types)
        {
            return elements
                .Where(e => (types == null || types.Contains(e.ProtectionType)) && (bAllowProtectedElements || !IsProtected(e)))
                .Select(e => new CLoadedElement { Element = e })
                .ToList();
        }
    }
}
