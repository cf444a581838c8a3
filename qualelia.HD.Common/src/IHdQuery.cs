/*
 * Describes a query built from signal, multi and groupable expressions that can be saved to and
 * loaded from XML, compared for equality and cloned.
 */
namespace qualelia.HD.Common
{
	public interface IHdQuery : System.IEquatable<IHdQuery>
	{
		qualelia.HD.Common.Query.SignalExpression SignalExpression { get; set; }

		qualelia.HD.Common.Query.MultiExpression MultiExpression { get; set; }

		qualelia.HD.Common.Query.GroupableExpression GroupableExpression { get; set; }

		void SaveToXml(System.Xml.XmlWriter xmlOut, bool outerTag);

		void LoadFromXml(System.Xml.XmlNode xmlIn, bool outerTag);

		IHdQuery Clone();
	}
}
