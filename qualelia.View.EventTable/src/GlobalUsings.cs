global using XmlHelper = qualelia.View.Utility.XmlHelper;
