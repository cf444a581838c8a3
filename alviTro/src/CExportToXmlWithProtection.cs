/*
 * Saves protectable elements and their protection schemes to an XML file and loads them back into
 * an IProtectionManager. Saving builds a RootElement holding NormalElements for elements without a
 * scheme, and ProtectedElements with Schemes, Elements and Mapping children. When the protected
 * section is attached, the file gets an 8-byte header and the document is written through
 * CEncryption.EncryptXml; otherwise it is written as plain indented XML. Loading detects the
 * header, decrypts or parses the document, then registers schemes, then elements, then the mapping
 * that ties element identifiers to scheme ids. A dictionary of identifier changes carries
 * renumbered elements from the element step into the mapping step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using qualelia.Logging;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;

namespace cytaRio.Shared
{
    /// <summary>
    /// Supplies the seventh header byte written by SaveToXml; LoadFromXml does not read that byte
    /// back.
    /// </summary>
    public static class CProtectionVersion
    {
        public static byte ProtectionVersionByte = (byte)'1';
    }

    public static class CExportToXmlWithProtection
    {
        /// <summary>
        /// Returns false when building a section or writing the file throws; the exception is
        /// logged and not rethrown. Both sections are built in memory before the FileStream is
        /// opened, so a failure while building leaves an existing file at fileName unchanged.
        /// </summary>
        public static bool SaveToXml(IProtectionManager protectionManager, List<IProtectableElement> protectableElements,
                    string fileName, bool bProtectedElements, bool bUnProtectedElements
        )
        {
            try
            {
                // Stays false unless the protected builder attaches a ProtectedElements section,
                // and this flag alone chooses between encrypted and plain output.
                bool bEncryptionRequired = false;

                XmlDocument pDoc = new XmlDocument();
                XmlElement pRoot = pDoc.CreateElement("RootElement");
                pDoc.AppendChild(pRoot);
                
                // NormalElements is appended before ProtectedElements, but LoadFromXml finds both
                // sections by name, so the order only affects the written layout.
                if (bUnProtectedElements)
                {
                    if (!SaveUnprotectedElementsToXmlInternal(pRoot, pDoc, protectionManager, protectableElements, fileName))
                        return false;
                }
                if (bProtectedElements)
                {
                    if (!SaveProtectedElementsToXmlInternal(pRoot, pDoc, protectionManager, protectableElements, fileName, ref bEncryptionRequired))
                        return false;
                }

                // FileMode.Create truncates an existing file, so a failure while writing can leave
                // it partly written.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    XmlWriterSettings xmlSetting = new XmlWriterSettings();
                    // CloseOutput is false so the writer leaves the stream open; the using block
                    // is what closes it.
                    xmlSetting.CloseOutput = false;
                    xmlSetting.Indent = true;
                    // The header bytes are P, D, A, I, O, P, the version byte and a dash.
                    // LoadFromXml reads these 8 bytes, treats the file as encrypted when index 5
                    // is P, and hands DecryptXml the stream positioned right after them.
                    if (bEncryptionRequired)
                    {
                        //write header
                        byte[] header = new byte[8] { (byte)'P', (byte)'D', (byte)'A', (byte)'I', (byte)'O', (byte)'P', CProtectionVersion.ProtectionVersionByte, (byte)'-' };
                        fileStream.Write(header, 0, header.Length);
                        CEncryption.EncryptXml(EncryptionType.IoElements, fileStream, xmlSetting, pDoc);
                    }
                    else
                    {
                        XmlWriter xmlWriter = XmlWriter.Create(fileStream, xmlSetting);
                        pDoc.Save(xmlWriter);
                    }
                }
            }
            catch (Exception ex)
            {
                garroVik.Log(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds the Schemes, Elements and Mapping children of ProtectedElements. The section is
        /// attached to the root only when all three builders report content, and otherwise
        /// encryption is switched off. Exceptions are rethrown as AlviTroException carrying the
        /// file name.
        /// </summary>
        public static bool SaveProtectedElementsToXmlInternal(XmlElement pRoot, XmlDocument pDoc,
                IProtectionManager protectionManager, List<IProtectableElement> protectableElements,
                string fileName, ref bool bEncryptionRequired
            )
        {
            // Set before building, so the flag is true if an exception escapes; SaveToXml then
            // catches it and returns false before reading the flag.
            bEncryptionRequired = true;
            try
            {
                XmlElement pProtection = pDoc.CreateElement("ProtectedElements");

                //schemes
                XmlElement pSchemes = pDoc.CreateElement("Schemes");
                pProtection.AppendChild(pSchemes);
                // True only when at least one listed element has a scheme in protectionManager.
                bool b1 = AddSchemes(pDoc, pSchemes, protectionManager, protectableElements);

                //elements
                XmlElement pElements = pDoc.CreateElement("Elements");
                pProtection.AppendChild(pElements);
                // True only when at least one listed element with a scheme was written.
                bool b2 = AddElements(pDoc, pElements, protectionManager, protectableElements, true);

                //mapping
                XmlElement pMapping = pDoc.CreateElement("Mapping");
                pProtection.AppendChild(pMapping);
                // True whenever protectionManager maps any element to a scheme, even one that is
                // not in protectableElements.
                bool b3 = AddMapping(pDoc, pMapping, protectionManager, protectableElements);

                XmlWriterSettings xmlSetting = new XmlWriterSettings();
                xmlSetting.CloseOutput = false;
                xmlSetting.Indent = true;
                // Example: two listed elements, neither with a scheme, make b1 and b2 false. The
                // section is then dropped and the file is written as plain XML, while the built
                // Schemes, Elements and Mapping nodes stay detached.
                if (b1 && b2 && b3)
                    pRoot.AppendChild(pProtection);
                else
                    bEncryptionRequired = false;
            }
            catch (Exception ex)
            {
                throw new AlviTroException("ErrorSavingIOConfig", fileName, ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Writes every listed element that has no scheme under NormalElements/Elements and
        /// attaches the section only when at least one was written. It returns true or throws
        /// AlviTroException carrying the file name, which SaveToXml catches and turns into false.
        /// </summary>
        public static bool SaveUnprotectedElementsToXmlInternal(XmlElement pRoot, XmlDocument pDoc,
            IProtectionManager protectionManager, List<IProtectableElement> protectableElements,
            string fileName
        )
        {
            try
            {
                XmlElement pUnprotectedElement = pDoc.CreateElement("NormalElements");

                XmlElement pElements = pDoc.CreateElement("Elements");
                pUnprotectedElement.AppendChild(pElements);
                if (AddElements(pDoc, pElements, protectionManager, protectableElements, false))
                    pRoot.AppendChild(pUnprotectedElement);
            }
            catch (Exception ex)
            {
                throw new AlviTroException("ErrorSavingIOConfig", fileName, ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Opens the file, detects the encryption header and loads the protected section. It then
        /// loads the unprotected section unless bProtectedElementsOnly is set. Loaded elements are
        /// added to protectionManager as they are read. Format problems throw AlviTroException.
        /// The finally block closes the stream on every path.
        /// </summary>
        public static bool LoadFromXml(string fileName, IProtectionManager protectionManager, bool bProtectedElementsOnly)
        {
            FileStream fs = null;
            try
            {
                fs = File.OpenRead(fileName);
                byte[] header = new byte[8];
                // Read can return fewer than 8 bytes on a short file. The encryption flag is taken
                // before the length check, but the unread bytes stay 0, so such a file is rejected
                // either way.
                int l = fs.Read(header, 0, 8);              // read first 8 bytes of file: signature and encryption
                bool bEncrypted = (header[5] == (byte)'P'); // encryption signature is for example "PDAIOP1"

                // A plain XML file shorter than 8 bytes is rejected here as well.
                if (l != 8)
                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                XmlDocument pDoc;

                // DecryptXml gets the stream positioned just after the 8 header bytes.
                if (bEncrypted)
                    pDoc = CEncryption.DecryptXml(EncryptionType.IoElements, fs);
                else
                {
                    // The 8 bytes already read belong to the XML text, so parsing restarts at
                    // offset 0.
                    fs.Seek(0, SeekOrigin.Begin);
                    pDoc = new XmlDocument();
                    pDoc.Load(fs);
                }

                // Setting fs to null after closing stops the finally block from closing it a
                // second time.
                fs.Close();
                fs = null;

                // Load from Document.
                XmlElement pRoot = pDoc["RootElement"];
                // Without a RootElement nothing is loaded, and the method still returns true.
                if (pRoot != null)
                {
                    //protected elements
                    XmlElement pProtection = pRoot["ProtectedElements"];
                    if (pProtection != null)
                    {
                        XmlElement xmlElementShemes = pProtection["Schemes"];
                        // Schemes may be missing from a plain file, but an encrypted file without
                        // them is rejected.
                        if (xmlElementShemes != null)
                            LoadSchemesFromXml(xmlElementShemes, protectionManager);
                        else if (bEncrypted) // Schemes required for encryption
                            throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                        XmlElement xmlElementElements = pProtection["Elements"];
                        if (xmlElementElements == null)
                            throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                        // Maps an identifier read from the file to the identifier the loaded
                        // element ends up with. LoadProtectedElementsFromXml uses it to find
                        // renumbered elements.
                        Dictionary<Guid, Guid> identifierChanges = new Dictionary<Guid, Guid>();
                        XmlNodeList children = xmlElementElements.SelectNodes("child::Element");
                        if (children != null)
                        {
                            foreach (XmlNode node in children)
                            {
                                // A missing Type yields _None_, which matches no case below,
                                // leaves element null and so rejects the entry.
                                ProtectionElementType type = (ProtectionElementType)XmlHelper.LoadElementInt(node, "Type", (int)ProtectionElementType._None_);
                                string identifierString = XmlHelper.LoadElementString(node, "Identifier", string.Empty);
                                Guid identifier;
                                if (!Guid.TryParse(identifierString, out identifier))
                                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                                XmlNode contentNode = node["Content"];
                                if (contentNode == null)
                                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                                bool bNewIdentifierCreated = false;
                                IProtectableElement element = null;
                                // Each loader already registers the element in protectionManager
                                // without a scheme; the scheme is attached later from Mapping.
                                switch (type)
                                {
                                    // inspectra profiles
                                    case ProtectionElementType._InspectraSpectrumProfile_:
                                    case ProtectionElementType._InspectraOrbitProfile_:
                                    case ProtectionElementType._InspectraTeachProfile_:
                                    case ProtectionElementType._InspectraProcessCondProfile_:
                                    case ProtectionElementType._InspectraCycleProfile_:
                                    case ProtectionElementType._InspectraCycleTeachProfile_:
                                    case ProtectionElementType._ParameterSetProfile_:
                                    case ProtectionElementType._LookupTableProfile_:
                                    case ProtectionElementType._ComputationProfile:
                                    case ProtectionElementType._InspectraCycleAIProfile_:
                                    case ProtectionElementType._SnapshotProfile_:
                                    case ProtectionElementType._SnapshotSpectrumProfile_:
                                    case ProtectionElementType._SnapshotComputationProfile_:
                                    case ProtectionElementType._MultiDecoderProfile_:
                                    case ProtectionElementType._InspectraAIProfile_:
                                    case ProtectionElementType._SignalMapperProfile_:
                                        element = LoadProfile(contentNode, protectionManager, out bNewIdentifierCreated);
                                        break;

                                    // preprocessors
                                    case ProtectionElementType._Preprocessor:
                                        element = LoadPreprocessor(contentNode, protectionManager, out bNewIdentifierCreated);
                                        break;

                                    // calculations
                                    case ProtectionElementType._InspectraCalculationConfiguration_:
                                        element = LoadInspectraCalculationConfiguration(contentNode, protectionManager, out bNewIdentifierCreated);
                                        break;
                                }

                                if (element == null)
                                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                                // meaning element was imported already in the same file, should not happen
                                if (bNewIdentifierCreated)
                                    identifierChanges[identifier] = element.Identifier;
                                // element exists twice in the file, a situation that could only have occurred due to some editing behind the curtain
                                else if (protectionManager.GetProtectableElement(identifier) != null)
                                {
                                    // Example: the file lists GUID A and the manager already
                                    // returns an element for A. The loaded element becomes B and
                                    // identifierChanges[A] = B, so a Mapping entry for A attaches
                                    // its scheme to B.
                                    Guid newIdentifier = Guid.NewGuid();
                                    identifierChanges[identifier] = newIdentifier;
                                    element.Identifier = newIdentifier;
                                }
                            }

                        }

                        // Mapping is required whenever ProtectedElements exists, even in a plain
                        // file.
                        XmlElement xmlElementMapping = pProtection["Mapping"];
                        if (xmlElementMapping == null)
                            throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));
                        // Runs after schemes and elements are registered, because each mapping
                        // entry looks up both of them in protectionManager.
                        LoadProtectedElementsFromXml(xmlElementMapping, protectionManager, identifierChanges);
                    }

                    //unprotected elements
                    XmlElement pElements = pRoot["NormalElements"];
                    // Skipped when bProtectedElementsOnly is set, even if the file contains the
                    // section.
                    if (!bProtectedElementsOnly && pElements != null)
                    {
                        XmlElement elementsElement = pElements["Elements"];
                        if (elementsElement == null)
                            throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                        Dictionary<Guid, Guid> identifierChanges = new Dictionary<Guid, Guid>();
                        XmlNodeList children = elementsElement.SelectNodes("child::Element");
                        if (children != null)
                        {
                            foreach (XmlNode pElement in children)
                            {
                                // Unlike the protected branch, a type outside the profile and
                                // preprocessor groups falls to the else branch and is loaded as a
                                // calculation configuration. This includes a missing Type read as
                                // _None_, and that loader never returns null.
                                ProtectionElementType type = (ProtectionElementType)XmlHelper.LoadElementInt(pElement, "Type", (int)ProtectionElementType._None_);
                                string identifierString = XmlHelper.LoadElementString(pElement, "Identifier", string.Empty);
                                Guid identifier;
                                if (!Guid.TryParse(identifierString, out identifier))
                                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));
                                
                                XmlNode contentNode = pElement["Content"];
                                if (contentNode == null)
                                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                                bool bNewIdentifierCreated = false;
                                IProtectableElement element = null;
                                //get element
                                if (type == ProtectionElementType._InspectraSpectrumProfile_ ||
                                    type == ProtectionElementType._InspectraOrbitProfile_ ||
                                    type == ProtectionElementType._InspectraTeachProfile_ ||
                                    type == ProtectionElementType._InspectraProcessCondProfile_ ||
                                    type == ProtectionElementType._InspectraCycleProfile_ ||
                                    type == ProtectionElementType._InspectraCycleTeachProfile_ ||
                                    type == ProtectionElementType._InspectraCycleAIProfile_ ||
                                    type == ProtectionElementType._ParameterSetProfile_ ||
                                    type == ProtectionElementType._ComputationProfile ||
                                    type == ProtectionElementType._LookupTableProfile_ ||
                                    type == ProtectionElementType._SnapshotSpectrumProfile_ ||
                                    type == ProtectionElementType._SnapshotComputationProfile_ ||
                                    type == ProtectionElementType._SnapshotProfile_ ||
                                    type == ProtectionElementType._MultiDecoderProfile_ ||
                                    type == ProtectionElementType._SignalMapperProfile_ ||
                                    type == ProtectionElementType._InspectraAIProfile_
                                    )
                                    element = LoadProfile(contentNode, protectionManager, out bNewIdentifierCreated);
                                else if (type == ProtectionElementType._Preprocessor)
                                    element = LoadPreprocessor(contentNode, protectionManager, out bNewIdentifierCreated);
                                else
                                    element = LoadInspectraCalculationConfiguration(contentNode, protectionManager, out bNewIdentifierCreated);

                                if (element == null)
                                    throw new AlviTroException("ErrorLoadingIOConfig", fileName, EnumUtilityShared.GetStringById("InvalidFormat"));

                                // meaning element was imported already in the same file, should not happen
                                if (bNewIdentifierCreated)
                                    identifierChanges[identifier] = element.Identifier;
                                // element exists twice in the file, a situation that could only have occurred due to some editing behind the curtain
                                else if (protectionManager.GetProtectableElement(identifier) != null)
                                {
                                    Guid newIdentifier = Guid.NewGuid();
                                    identifierChanges[identifier] = newIdentifier;
                                    element.Identifier = newIdentifier;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Closes the stream when an exception leaves the try block before the early close.
                if (fs != null) fs.Close();
            }

            // Every format problem throws, so a caller sees either true or an exception, never
            // false.
            return true;
        }

        /// <summary>
        /// Add all the elements that are given to the XmlElement. pDoc should be the XmlDocument of the XmlElement elements
        /// </summary>
        private static bool AddElements(XmlDocument pDoc, XmlElement elementsElement, IProtectionManager protectionManager, List<IProtectableElement> protectableElements, bool bProtectedElements)
        {
            // Becomes true once any Element node is written; both section builders use it to
            // decide whether to attach their section.
            bool bRet = false;
            //save all elements of the requested protection state
            for (int i = 0; i < protectableElements.Count; i++)
            {
                IProtectableElement element = protectableElements[i];
                // Keeps only elements whose scheme state matches the request. With
                // bProtectedElements true, an element without a scheme is skipped; with false, an
                // element with a scheme is skipped.
                if ((protectionManager.GetProtectionScheme(element) == null) == bProtectedElements)
                    continue;

                //add profile to element
                XmlElement pElement = pDoc.CreateElement("Element");
                elementsElement.AppendChild(pElement);
                ProtectionElementType type = element.ProtectionType;
                // Each Element gets Type, then Content, then Identifier; LoadFromXml reads them by
                // name.
                XmlHelper.AddElement(pElement, "Type", (int)type);
                XmlElement contentElement = pDoc.CreateElement("Content");
                pElement.AppendChild(contentElement);

                // inspectra profiles
                if (type == ProtectionElementType._InspectraSpectrumProfile_ ||
                    type == ProtectionElementType._InspectraOrbitProfile_ ||
                    type == ProtectionElementType._InspectraTeachProfile_ ||
                    type == ProtectionElementType._InspectraProcessCondProfile_ ||
                    type == ProtectionElementType._InspectraCycleProfile_ ||
                    type == ProtectionElementType._InspectraCycleTeachProfile_ ||
                    type == ProtectionElementType._InspectraCycleAIProfile_ ||
                    type == ProtectionElementType._ParameterSetProfile_ ||
                    type == ProtectionElementType._ComputationProfile ||
                    type == ProtectionElementType._LookupTableProfile_ ||
                    type == ProtectionElementType._SnapshotProfile_ ||
                    type == ProtectionElementType._SnapshotComputationProfile_ ||
                    type == ProtectionElementType._SnapshotSpectrumProfile_ ||
                    type == ProtectionElementType._MultiDecoderProfile_ ||
                    type == ProtectionElementType._InspectraAIProfile_ ||
                    type == ProtectionElementType._SignalMapperProfile_
                    )
                {
                    //add profile to element
                    SaveProfile(pDoc, contentElement, element as ProfileBase);
                }

                // inspectra calculations
                else if (type == ProtectionElementType._InspectraCalculationConfiguration_)
                {
                    //add calculation configuration to element
                    SaveInspectraCalculationConfiguration(pDoc, contentElement, element as InspectraSpectrumCalculationProperties);
                }

                // preprocessor
                else if (type == ProtectionElementType._Preprocessor)
                {
                    SavePreprocessor(pDoc, contentElement, element as CPreprocessSettings);
                }

                //add identifier
                Guid identifier = element.Identifier;
                // This identifier is the key that Mapping entries refer to when the file is
                // loaded.
                XmlHelper.AddElement(pElement, "Identifier", identifier.ToString());
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Add all the schemes that are given to the XmlElement. pDoc should be the XmlDocument of the XmlElement schemes
        /// </summary>
        private static bool AddSchemes(XmlDocument pDoc, XmlElement schemesElement, IProtectionManager protectionManager, List<IProtectableElement> protectableElements)
        {
            bool bRet = false;
            // Each distinct scheme is saved once, however many listed elements share it; Contains
            // compares schemes with their Equals.
            List<CProtectionScheme> schemesToSave = new List<CProtectionScheme>();
            foreach (IProtectableElement element in protectableElements)
            {
                CProtectionScheme scheme = protectionManager.GetProtectionScheme(element);
                if (scheme == null || schemesToSave.Contains(scheme))
                    continue;

                //save schemes
                schemesToSave.Add(scheme);
                bRet = true;
            }
            // Called even when the list is empty, which leaves an empty Schemes node.
            SaveSchemesToXml(pDoc, schemesElement, schemesToSave);
            return bRet;
        }

        /// <summary>
        /// Add all the mapping that are given to the XmlElement. pDoc should be the XmlDocument of the XmlElement mapping
        /// </summary>
        private static bool AddMapping(XmlDocument pDoc, XmlElement mappingElement, IProtectionManager protectionManager, List<IProtectableElement> protectableElements)
        {
            bool bRet = false;
            // Only pairs whose element is in protectableElements are copied; the check uses the
            // list's Contains.
            Dictionary<IProtectableElement, CProtectionScheme> mappingFromManager = protectionManager.GetProtectedElements();
            Dictionary<IProtectableElement, CProtectionScheme> mapping = new Dictionary<IProtectableElement, CProtectionScheme>();
            foreach (KeyValuePair<IProtectableElement, CProtectionScheme> pair in mappingFromManager)
            {
                IProtectableElement element = pair.Key;
                if (protectableElements.Contains(element))
                    mapping.Add(pair.Key, pair.Value);
                // Set for every pair in the manager, not only for the copied ones.
                bRet = true;
            }
            SaveProtectedElementsToXml(pDoc, mappingElement, mapping);
            return bRet;
        }

        // Profiles
        private static void SaveProfile(XmlDocument pDoc, XmlElement contentElement, ProfileBase profile)
        {
            bool bReadOnly = profile.IsReadOnly;
            // SaveToXml is called with IsReadOnly cleared, and the old value is restored
            // afterwards; if SaveToXml throws, the flag stays false.
            profile.IsReadOnly = false;
            XmlElement element = profile.SaveToXml(pDoc);
            contentElement.AppendChild(element);
            profile.IsReadOnly = bReadOnly;
        }

        // Inspectra Calculations
        private static void SaveInspectraCalculationConfiguration(XmlDocument pDoc, XmlElement contentElement, InspectraSpectrumCalculationProperties spectrumCalculationProperties)
        {
            XmlElement element = spectrumCalculationProperties.SaveToXml(pDoc);
            contentElement.AppendChild(element);
        }

        // Preprocessor
        private static void SavePreprocessor(XmlDocument pDoc, XmlElement contentElement, CPreprocessSettings s)
        {
            XmlElement element = s.SaveToXml(pDoc, false);
            contentElement.AppendChild(element);
        }


        private static ProfileBase LoadProfile(XmlNode contentNode, IProtectionManager protectionManager, out bool bNewIdentifierCreated)
        {
            // The profile is expected in a Profile2 child of Content. Without it, null is returned
            // and LoadFromXml rejects the entry.
            XmlElement profileNode = contentNode["Profile2"];
            ProfileBase profile = null;
            if (profileNode != null)
            {
                profile = ProfileBase.LoadFromXmlStatic(profileNode, false);
                if (profile != null)
                {
                    // A loaded profile is always made writable before it is registered.
                    profile.IsReadOnly = false;
                    protectionManager.AddProtectableElementWithoutScheme(profile);
                }
            }
            bNewIdentifierCreated = false;
            return profile;
        }
        private static InspectraSpectrumCalculationProperties LoadInspectraCalculationConfiguration(XmlNode contentNode, IProtectionManager protectionManager, out bool bNewIdentifierCreated)
        {
            InspectraSpectrumCalculationProperties properties = new InspectraSpectrumCalculationProperties();
            // Reads from the Content node itself rather than from a named child, and always
            // returns an object rather than null.
            properties.LoadFromXml(contentNode);
            protectionManager.AddProtectableElementWithoutScheme(properties);
            bNewIdentifierCreated = false;
            return properties;
        }
        private static CPreprocessSettings LoadPreprocessor(XmlNode contentNode, IProtectionManager protectionManager, out bool bNewIdentifierCreated)
        {
            CPreprocessSettings s = null;
            // Without a Preprocessor child, nothing is registered and null is returned.
            XmlElement n = contentNode["Preprocessor"];
            if (n != null)
            {
                s = new CPreprocessSettings();
                s.LoadFromXml(n, false, false);
                protectionManager.AddProtectableElementWithoutScheme(s);
            }
            bNewIdentifierCreated = false;
            return s;
        }

        /// <summary>
        /// Load the schemes from the XmlNode pProtection. The XmlNode should be the Schemes element of the Xml document and returns a list of loaded CProtectionSchemes
        /// </summary>
        public static List<CProtectionScheme> LoadSchemesFromXml(XmlNode pProtection, IProtectionManager protectionManager)
        {
            List<CProtectionScheme> loadedSchemes = new List<CProtectionScheme>();
            XmlNodeList schemes = pProtection.SelectNodes("child::Scheme");
            if (schemes == null)
                return loadedSchemes;
            foreach (var scheme in schemes)
            {
                XmlElement pScheme = scheme as XmlElement;
                if (pScheme != null)
                {
                    //get the scheme
                    CProtectionScheme p = new CProtectionScheme();
                    p.LoadFromXml(pScheme);

                    //check if the scheme doesnt already exist
                    bool bFound = false;
                    // Duplicates are detected by Identifier.FullId. A repeated scheme is left out
                    // of the returned list but is still passed to AddProtectionScheme.
                    for (int i = 0; i < loadedSchemes.Count; i++)
                    {
                        if (loadedSchemes[i].Identifier.FullId == p.Identifier.FullId)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    //don't add the scheme to the returned list if it already exists
                    if (!bFound)
                        loadedSchemes.Add(p);

                    //add the scheme to the protectionmanager
                    protectionManager.AddProtectionScheme(p);
                }
            }
            return loadedSchemes;
        }

        /// <summary>
        /// Load the element wich is in the protectionmanager also .The XmlNode should be the mapping element of the Xml document
        /// </summary>
        public static void LoadProtectedElementsFromXml(XmlNode pProtection, IProtectionManager protectionManager)
        {
            // Passing null for identifierChanges means identifiers are used exactly as written.
            LoadProtectedElementsFromXml(pProtection, protectionManager, null);
        }

        public static void LoadProtectedElementsFromXml(XmlNode pProtection, IProtectionManager protectionManager,
            Dictionary<Guid, Guid> identifierChanges)
        { 
            XmlNodeList mapping = pProtection.SelectNodes("child::Element");
            if (mapping == null)
                return;
            foreach (var map in mapping)
            {
                XmlElement pMapping = map as XmlElement;
                if (pMapping != null)
                {
                    string schemeId = XmlHelper.LoadElementString(pMapping, "SchemeId", string.Empty);
                    // The scheme must already be registered, so Schemes has to be loaded first; an
                    // unknown scheme id aborts the whole load with AlviTroException.
                    CProtectionScheme scheme = protectionManager.GetProtectionScheme(schemeId);
                    if (scheme == null)
                        throw new AlviTroException("InvalidIoConfigFile");
                    
                    Guid identifier;
                    // An unparsable Identifier, or an identifier with no element in the manager,
                    // skips the entry without error.
                    if (Guid.TryParse(XmlHelper.LoadElementString(pMapping, "Identifier", string.Empty), out identifier))
                    {
                        Guid changed;
                        // Example: identifierChanges holds A mapped to B, so an entry for A
                        // attaches the scheme to the element now known as B.
                        if (identifierChanges != null && identifierChanges.TryGetValue(identifier, out changed))
                            identifier = changed;
                        IProtectableElement element = protectionManager.GetProtectableElement(identifier);
                        if (element != null)
                            protectionManager.AddProtectedElement(element, scheme);
                    }
                }
            }
        }

        /// <summary>
        /// Save all the schemesToSave in the XmlElement
        /// </summary>
        public static void SaveSchemesToXml(XmlDocument pDoc, XmlElement element, List<CProtectionScheme> schemesToSave)
        {
            foreach (CProtectionScheme scheme in schemesToSave)
            {
                XmlElement schemeElement = scheme.SaveToXml(pDoc);
                element.AppendChild(schemeElement);
            }
        }

        /// <summary>
        /// Save the given mapping in the XmlElement
        /// </summary>
        public static void SaveProtectedElementsToXml(XmlDocument pDoc, XmlElement protectionElement, Dictionary<IProtectableElement, CProtectionScheme> mapping)
        {
            foreach (var pair in mapping)
            {
                CProtectionScheme scheme = pair.Value;
                IProtectableElement element = pair.Key;
                XmlElement map = pDoc.CreateElement("Element");
                Guid identifier = element.Identifier;
                XmlHelper.AddElement(map, "Identifier", identifier.ToString());
                // SchemeId holds the scheme's FullId as text, which LoadProtectedElementsFromXml
                // passes back to GetProtectionScheme.
                XmlHelper.AddElement(map, "SchemeId", scheme.Identifier.FullId.ToString());
                protectionElement.AppendChild(map);
            }
        }
    }
}
