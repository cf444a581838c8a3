using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Pdp
{
    /// <summary>
    /// A protection manager that registers only elements bound to a scheme; elements without one
    /// are not kept. A new one is empty, so an export through it writes every element unprotected.
    /// </summary>
    public class CProtectedElementsOnlyProtectionManager : IProtectionManager
    {
        protected readonly Dictionary<IProtectableElement, CProtectionScheme> protectedElements = new Dictionary<IProtectableElement, CProtectionScheme>();
        protected readonly List<IProtectableElement> elements = new List<IProtectableElement>();
        protected readonly List<CProtectionScheme> schemes = new List<CProtectionScheme>();

        public void ClearProtection()
        {
            protectedElements.Clear();
        }

        public CProtectionScheme GetProtectionScheme(IProtectableElement protectableElement)
        {
            return protectableElement != null && protectedElements.TryGetValue(protectableElement, out var s) ? s : null;
        }

        public void AddProtectedElement(IProtectableElement protectableElement, CProtectionScheme protectionScheme)
        {
            if (!elements.Contains(protectableElement))
                elements.Add(protectableElement);
            protectedElements[protectableElement] = protectionScheme;
            if (protectionScheme != null && !schemes.Contains(protectionScheme))
                schemes.Add(protectionScheme);
        }

        public virtual void AddProtectableElementWithoutScheme(IProtectableElement element)
        {
        }

        public void RemoveProtectedElement(IProtectableElement protectableElement)
        {
            protectedElements.Remove(protectableElement);
        }

        public bool IsProtected(IProtectableElement protectableElement)
        {
            return protectableElement != null && protectedElements.ContainsKey(protectableElement);
        }

        public IProtectableElement GetProtectableElement(Guid identifier)
        {
            return elements.FirstOrDefault(e => e.Identifier == identifier);
        }

        public IReadOnlyList<IProtectableElement> GetProtectableElements()
        {
            return elements;
        }

        public IReadOnlyList<IProtectableElement> GetProtectableElements(ProtectionElementType t)
        {
            return elements.Where(e => e.ProtectionType == t).ToList();
        }

        public void AddProtectionScheme(CProtectionScheme scheme)
        {
            if (!schemes.Contains(scheme))
                schemes.Add(scheme);
        }

        public List<CProtectionScheme> GetProtectionSchemes()
        {
            return schemes;
        }

        public CProtectionScheme GetProtectionScheme(string schemeId)
        {
            return schemes.FirstOrDefault(s => s.Identifier.IdString == schemeId);
        }

        public Dictionary<IProtectableElement, CProtectionScheme> GetProtectedElements()
        {
            return protectedElements;
        }

        public Dictionary<IProtectableElement, CProtectionScheme> CloneProtectedElements()
        {
            return new Dictionary<IProtectableElement, CProtectionScheme>(protectedElements);
        }

        public IProtectableElement GetElement(ProtectionElementType t, string name)
        {
            return elements.FirstOrDefault(e => e.ProtectionType == t && e.Name == name);
        }
    }
}
