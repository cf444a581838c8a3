using System;
using System.Collections.Generic;

namespace qualelia.CertificateStore
{
    /// <summary>
    /// What a configured certificate must offer, and how the store shows and exports it.
    /// </summary>
    [Flags]
    public enum CertificateRequirement
    {
        None = 0,
        Trusted = 1,
        HasPrivateKey = 2,
        ClientUse = 4,
        ShowCertificate = 8,
        AutomaticExportRestriction = 16,
        CheckPropertyValueObsolete = 32,
    }

    /// <summary>
    /// A certificate a configuration refers to, by thumbprint.
    /// </summary>
    public interface ICertificateInfo
    {
        string Thumbprint { get; set; }
        CertificateRequirement CertificateRequirements { get; }
        string DisplayName { get; }
    }

    /// <summary>
    /// The configuration item under which certificates are shown.
    /// </summary>
    public interface ICertificateInfoDisplayNode
    {
        string DisplayName { get; }
    }

    /// <summary>
    /// A configuration item that uses certificates, itself or through its children.
    /// </summary>
    public interface ICertifiable
    {
        IEnumerable<ICertifiable> GetCertifiableChildItems();
        IEnumerable<ICertificateInfo> GetCertificateInfo();
    }

    /// <summary>
    /// A certificate info whose thumbprint is read and written through the owner's delegates.
    /// </summary>
    public class CertificateInfoForwarder : ICertificateInfo
    {
        private readonly Func<string> getThumbprint;
        private readonly Action<string> setThumbprint;
        private readonly ICertificateInfoDisplayNode displayNode;

        public CertificateInfoForwarder(Func<string> getThumbprint, Action<string> setThumbprint, CertificateRequirement requirements, ICertificateInfoDisplayNode displayNode)
        {
            this.getThumbprint = getThumbprint;
            this.setThumbprint = setThumbprint;
            CertificateRequirements = requirements;
            this.displayNode = displayNode;
        }

        public string Thumbprint { get => getThumbprint(); set => setThumbprint(value); }
        public CertificateRequirement CertificateRequirements { get; }
        public string DisplayName => displayNode?.DisplayName ?? "";
    }
}
