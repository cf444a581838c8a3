using System;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Marks a configuration element as relevant/irrelevant for the "restart needed" check during a config load.
    /// 
    /// During a file load (manual or automatic) the new config will be downloaded to the archiver.
    /// However, certain changes may only take effect after a restart. Therefore we check if
    /// the new config would make a restart required.
    /// This is done by comparing the new config XML with the old one.
    /// 
    /// If a deviation is found, the restart is triggered. A deviation means, from the root of the XML
    /// down to the deviating element no attribute was marked as <c>IsRelevant = false</c>.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Interface)]
    public class SoftApplyRelevantAttribute : Attribute
    {
        /// <summary>
        /// False cuts this element and everything below it out of the restart comparison.
        /// </summary>
        public bool IsRelevant { get; }
        /// <summary>
        /// Defaults to int.MaxValue, so elements without an explicit order sort after all ordered
        /// ones.
        /// </summary>
        public int Order { get; }
        /// <summary>
        /// Without arguments the element counts as relevant and is unordered.
        /// </summary>
        public SoftApplyRelevantAttribute(bool isRelevant = true, int order = int.MaxValue)
        {
            IsRelevant = isRelevant;
            Order = order;
        }
    }
}
