/*
 * Models a signal condition as a tree. The root holds an optional GroupableExpression, which is
 * either an And/Or group of child expressions or a binary comparison of a signal against a literal
 * value or another signal. Each node can deep-clone itself, compare itself structurally with
 * another node, and write or read itself as XML. The outerTag flag decides whether a node writes
 * and looks up its own wrapping element or works directly inside an element its caller provides.
 * Loading picks the node class from child element names: "Group" or "Binary" for tree nodes,
 * "Value" or "Signal" for right-hand sides.
 */
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class HdSignalExpression : System.IEquatable<HdSignalExpression>
    {
        /// <summary>
        /// Base of the tree nodes; only GroupExpression and BinaryExpression derive from it and are
        /// registered as known types for data contract serialization.
        /// </summary>
        [DataContract]
        [KnownType(typeof(GroupExpression))]
        [KnownType(typeof(BinaryExpression))]
        public abstract class GroupableExpression : System.IEquatable<GroupableExpression>
        {
            public abstract GroupableExpression Clone();
            public abstract bool Equals(GroupableExpression other);
            public abstract void SaveToXml(XmlWriter xmlOut, bool outerTag);
            /// <summary>
            /// Looks only at direct children of xmlIn and takes the first "Group" child, else the
            /// first "Binary" child, else returns null; when both kinds are present the Group wins
            /// and the Binary is ignored.
            /// </summary>
            public static GroupableExpression LoadFromXml(XmlNode xmlIn)
            {
                XmlNode nodeGroup = xmlIn.SelectSingleNode("child::Group");
                if (nodeGroup != null)
                    return GroupExpression.LoadFromXml(nodeGroup, false);
                nodeGroup = xmlIn.SelectSingleNode("child::Binary");
                if (nodeGroup != null)
                    return BinaryExpression.LoadFromXml(nodeGroup, false);
                return null;
            }
        }

        /// <summary>
        /// Null means no condition at all; SaveToXml then writes no child element, and LoadFromXml
        /// turns that back into null.
        /// </summary>
        [DataMember]
        public GroupableExpression Expression;

        public HdSignalExpression()
        {
            Expression = null;
        }

        /// <summary>
        /// Deep copy: the whole tree below Expression is cloned, so editing the copy leaves this
        /// instance untouched.
        /// </summary>
        public HdSignalExpression Clone()
        {
            return new HdSignalExpression()
            {
                Expression = (Expression != null ? Expression.Clone() : null),
            };
        }

        /// <summary>
        /// Two roots are equal when both have no expression or when their trees match node by node
        /// through the overridden Equals methods.
        /// </summary>
        public bool Equals(HdSignalExpression other)
        {
            if (Expression != null)
                return Expression.Equals(other.Expression);
            else
                return other.Expression == null;
        }

        /// <summary>
        /// With outerTag true, xmlIn is the parent and the "HdSignalExpression" child is used; with
        /// false, xmlIn is already that element.
        /// </summary>
        public static HdSignalExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["HdSignalExpression"];

            return new HdSignalExpression()
            {
                Expression = GroupableExpression.LoadFromXml(xmlIn),
            };
        }

        /// <summary>
        /// The child node is always written with its own tag ("Group" or "Binary"), because that
        /// tag is what GroupableExpression.LoadFromXml searches for when reading back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("HdSignalExpression");

            if (Expression != null)
                Expression.SaveToXml(xmlOut, true);

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Combines child expressions with And or Or; children may be further groups, so conditions
        /// nest to any depth.
        /// </summary>
        [DataContract]
        public class GroupExpression : GroupableExpression
        {
            [DataMember]
            public GroupType Type;
            [DataMember]
            public List<GroupableExpression> Expressions;

            /// <summary>
            /// A new group is an empty And group.
            /// </summary>
            public GroupExpression()
            {
                Type = GroupType.And;
                Expressions = new List<GroupableExpression>();
            }

            public override GroupableExpression Clone()
            {
                GroupExpression expr = new GroupExpression();
                expr.Type = Type;
                foreach (var e in Expressions)
                {
                    expr.Expressions.Add(e.Clone());
                }
                return expr;
            }

            /// <summary>
            /// Order-sensitive: the groups must have the same Type, the same number of children,
            /// and equal children at each position.
            /// </summary>
            public override bool Equals(GroupableExpression other)
            {
                GroupExpression exp = other as GroupExpression;
                if (exp == null || Type != exp.Type || Expressions.Count != exp.Expressions.Count)
                    return false;

                for (int i = 0; i < Expressions.Count; ++i)
                {
                    if (!Expressions[i].Equals(exp.Expressions[i]))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Type is written as its integer value, followed by each child inside its own "Group"
            /// or "Binary" element.
            /// </summary>
            public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
            {
                if (outerTag)
                    xmlOut.WriteStartElement("Group");

                XmlHelper.AddElement(xmlOut, "Type", (int)Type);

                foreach (var e in Expressions)
                {
                    e.SaveToXml(xmlOut, true);
                }

                if (outerTag)
                    xmlOut.WriteEndElement();
            }

            /// <summary>
            /// Recursive: nested "Group" children are loaded by this same method with outerTag
            /// false, because each node is already the Group element.
            /// </summary>
            public static new GroupExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
            {
                if (outerTag)
                    xmlIn = xmlIn["Group"];

                GroupExpression expr = new GroupExpression();
                // A missing Type element reads as 0, which is And.
                expr.Type = (GroupType)XmlHelper.LoadElementInt(xmlIn, "Type", 0);

                // All Group children are read before all Binary children, so a group saved with
                // children in the order Binary, Group reloads as Group, Binary; Equals compares by
                // position.
                foreach (XmlNode node in xmlIn.SelectNodes("child::Group"))
                {
                    expr.Expressions.Add(LoadFromXml(node, false));
                }
                foreach (XmlNode node in xmlIn.SelectNodes("child::Binary"))
                {
                    expr.Expressions.Add(BinaryExpression.LoadFromXml(node, false));
                }

                return expr;
            }
        }


        /// <summary>
        /// Stored in XML as its integer value, so reordering or inserting members changes the
        /// meaning of saved expressions.
        /// </summary>
        public enum OperatorType
        {
            Equals,
            NotEquals,
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual,
            Contains,
            BeginsWith,
            EndsWith,
            NotContains,
            NotBeginsWith,
            NotEndsWith
        }

        /// <summary>
        /// Wraps an OperatorType and knows which operators apply to each signal type.
        /// </summary>
        [DataContract]
        public class BinaryOperator : System.IEquatable<BinaryOperator>
        {
            [DataMember]
            public OperatorType Type;

            /// <summary>
            /// The static lists are returned as the same instance on every call, so callers must
            /// not add to or remove from them.
            /// </summary>
            private static readonly List<OperatorType> analogTypes = new List<OperatorType>()
            {
                OperatorType.Equals,
                OperatorType.NotEquals,
                OperatorType.Greater,
                OperatorType.GreaterOrEqual,
                OperatorType.Less,
                OperatorType.LessOrEqual,
            };

            private static readonly List<OperatorType> digitalTypes = new List<OperatorType>()
            {
                OperatorType.Equals,
                OperatorType.NotEquals,
            };

            private static readonly List<OperatorType> textTypes = new List<OperatorType>()
            {
                OperatorType.Equals,
                OperatorType.NotEquals,
                OperatorType.Contains,
                OperatorType.BeginsWith,
                OperatorType.EndsWith,
                OperatorType.NotContains,
                OperatorType.NotBeginsWith,
                OperatorType.NotEndsWith,
            };

            public static List<OperatorType> GetSupportedAnalogTypes(List<ReaderFeature> supportedFeatures)
            {
                return analogTypes;
            }
            public static List<OperatorType> GetSupportedDigitalTypes(List<ReaderFeature> supportedFeatures)
            {
                return digitalTypes;
            }
            /// <summary>
            /// Builds a new list on each call; the three negated text operators are added only when
            /// the features contain ComputedValue. Example: without it the result has five entries,
            /// with it eight, ending NotBeginsWith, NotEndsWith, NotContains.
            /// </summary>
            public static List<OperatorType> GetSupportedTextTypes(List<ReaderFeature> supportedFeatures)
            {
                List<OperatorType> featuretypes = new List<OperatorType>()
                {
                    OperatorType.Equals,
                    OperatorType.NotEquals,
                    OperatorType.Contains,
                    OperatorType.BeginsWith,
                    OperatorType.EndsWith,
                };
                if (supportedFeatures.Contains(ReaderFeature.ComputedValue))
                {
                    featuretypes.AddRange(new List<OperatorType>()
                    {
                        OperatorType.NotBeginsWith,
                        OperatorType.NotEndsWith,
                        OperatorType.NotContains,
                    });
                }
                return featuretypes;
            }

            /// <summary>
            /// Unlike GetSupportedTextTypes, the Text case here always includes the negated
            /// operators.
            /// </summary>
            public static List<OperatorType> GetTypes(SignalType type)
            {
                switch (type)
                {
                    case SignalType.Analog:
                        return analogTypes;
                    case SignalType.Digital:
                        return digitalTypes;
                    case SignalType.Text:
                        return textTypes;
                }
                // A SignalType outside the three cases gets a new empty list.
                return new List<OperatorType>();
            }

            /// <summary>
            /// True only for Contains, BeginsWith and EndsWith; Equals and the negated forms return
            /// false.
            /// </summary>
            public static bool DisplayAsText(OperatorType type)
            {
                return type == OperatorType.Contains || type == OperatorType.BeginsWith || type == OperatorType.EndsWith;
            }

            public BinaryOperator()
            {
                Type = OperatorType.Equals;
            }

            public BinaryOperator(OperatorType type)
            {
                Type = type;
            }

            /// <summary>
            /// Operators are equal when their Type matches; a null argument gives false.
            /// </summary>
            public bool Equals(BinaryOperator other)
            {
                return other != null && Type == other.Type;
            }
        }



        /// <summary>
        /// One comparison: a signal on the left, an operator, and on the right either a literal
        /// value or another signal.
        /// </summary>
        [DataContract]
        public class BinaryExpression : GroupableExpression
        {
            [DataMember]
            public SignalExpression Left;
            [DataMember]
            public BinaryOperator Operator;
            [DataMember]
            public RightHandExpression Right;

            /// <summary>
            /// Default comparison: an analog signal with the placeholder id from resources, Equals,
            /// and the analog value 0.0.
            /// </summary>
            public BinaryExpression()
            {
                Left = new SignalExpression(SignalType.Analog);
                Operator = new BinaryOperator();
                Right = ValueExpression.Create(SignalType.Analog);
            }

            /// <summary>
            /// Operator is rebuilt from its Type instead of being shared, so the copy holds no
            /// object references in common with the original.
            /// </summary>
            public override GroupableExpression Clone()
            {
                return new BinaryExpression()
                {
                    Right = Right.Clone(),
                    Left = Left.Clone() as SignalExpression,
                    Operator = new BinaryOperator(Operator.Type),
                };
            }

            /// <summary>
            /// Right uses its own Equals, so a value and a signal on the right never compare equal,
            /// even when their types match.
            /// </summary>
            public override bool Equals(GroupableExpression other)
            {
                var exp = other as BinaryExpression;
                return exp != null && Left.Equals(exp.Left) && Operator.Equals(exp.Operator) && Right.Equals(exp.Right);
            }

            public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
            {
                if (outerTag)
                    xmlOut.WriteStartElement("Binary");

                // The Left element is written here and Left saves without its own tag, so Id and
                // Type sit directly inside Left, which is where LoadFromXml reads them.
                xmlOut.WriteStartElement("Left");
                Left.SaveToXml(xmlOut, false);
                xmlOut.WriteEndElement();

                XmlHelper.AddElement(xmlOut, "Operator", (int)Operator.Type);
                // Right writes its own "Value" or "Signal" element; LoadFromXml uses that name to
                // choose the right-hand class.
                Right.SaveToXml(xmlOut, true);

                if (outerTag)
                    xmlOut.WriteEndElement();
            }

            public static new BinaryExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
            {
                if (outerTag)
                    xmlIn = xmlIn["Binary"];

                // Starting from a default instance means that if neither a Value nor a Signal
                // child is found, Right stays the analog 0.0 value.
                BinaryExpression expr = new BinaryExpression();
                XmlNode signal = xmlIn["Left"];
                expr.Left = SignalExpression.LoadFromXml(signal, false);
                // A missing Operator element reads as 0, which is Equals.
                expr.Operator.Type = (OperatorType)XmlHelper.LoadElementInt(xmlIn, "Operator", 0);

                signal = xmlIn.SelectSingleNode("child::Value");
                if (signal != null)
                    expr.Right = ValueExpression.LoadFromXml(signal, false);

                // Checked after Value, so if both children exist the Signal replaces the Value.
                signal = xmlIn.SelectSingleNode("child::Signal");
                if (signal != null)
                    expr.Right = SignalExpression.LoadFromXml(signal, false);

                return expr;
            }

        }

        /// <summary>
        /// Saved as an integer; And is 0, which is also what a group with no Type element loads as.
        /// </summary>
        public enum GroupType
        {
            And,
            Or
        }

        /// <summary>
        /// Saved as an integer in several elements; Analog is 0 and is the fallback when a Type
        /// element is missing.
        /// </summary>
        public enum SignalType
        {
            Analog,
            Digital,
            Text
        }

        /// <summary>
        /// Right side of a comparison: a literal ValueExpression or a SignalExpression naming
        /// another signal.
        /// </summary>
        [DataContract]
        [KnownType(typeof(ValueExpression))]
        [KnownType(typeof(SignalExpression))]
        public abstract class RightHandExpression : System.IEquatable<RightHandExpression>
        {
            public abstract SignalType GetSignalType();
            public abstract RightHandExpression Clone();
            public abstract bool Equals(RightHandExpression other);
            public abstract void SaveToXml(XmlWriter xmlOut, bool outerTag);
        }

        /// <summary>
        /// Refers to a signal by Id together with its type; it is used both as the left side of a
        /// comparison and as a right-hand side.
        /// </summary>
        [DataContract]
        public class SignalExpression : RightHandExpression
        {
            [DataMember]
            public string Id;
            [DataMember]
            public SignalType Type;
            /// <summary>
            /// Without an id, the signal gets the placeholder text from the project resources.
            /// </summary>
            public SignalExpression(SignalType type)
            {
                Type = type;
                Id = qualelia.HD.Common.Properties.Resources.NewValueSignal;
            }
            public SignalExpression(SignalType type, string id)
            {
                Type = type;
                Id = id;
            }

            public override SignalType GetSignalType()
            {
                return Type;
            }
            public override RightHandExpression Clone()
            {
                return new SignalExpression(Type, Id);
            }

            /// <summary>
            /// Equal only when the other side is also a signal with the same Type and the same Id,
            /// compared with ordinal string equality.
            /// </summary>
            public override bool Equals(RightHandExpression other)
            {
                SignalExpression exp = other as SignalExpression;
                return exp != null && Type == exp.Type && Id == exp.Id;
            }

            public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
            {
                if (outerTag)
                    xmlOut.WriteStartElement("Signal");

                XmlHelper.AddElement(xmlOut, "Id", Id);
                XmlHelper.AddElement(xmlOut, "Type", (int)Type);

                if (outerTag)
                    xmlOut.WriteEndElement();
            }

            public static new SignalExpression LoadFromXml(XmlNode XmlIn, bool outerTag)
            {
                if (outerTag)
                    XmlIn = XmlIn["Signal"];

                // A missing Type reads as Analog.
                int sigType = XmlHelper.LoadElementInt(XmlIn, "Type", 0);
                string signal = XmlHelper.LoadElementString(XmlIn, "Id", "");
                return new SignalExpression((SignalType)sigType, signal);
            }
        }

        /// <summary>
        /// Literal operand. Analog and Digital values both live in Float (digital as 1 or 0), and
        /// only Text uses the Text field.
        /// </summary>
        [DataContract]
        public class ValueExpression : RightHandExpression
        {
            [DataMember]
            public SignalType Type;
            [DataMember]
            public float Float;
            [DataMember]
            public string Text;


            /// <summary>
            /// Analog starts at 0.0 and Digital at false; any other type, not only Text, gets the
            /// placeholder text from resources.
            /// </summary>
            public static ValueExpression Create(SignalType type)
            {
                ValueExpression expr;
                switch (type)
                {
                    case SignalType.Analog:
                        expr = new ValueExpression(0.0f);
                        break;
                    case SignalType.Digital:
                        expr = new ValueExpression(false);
                        break;
                    default:
                        expr = new ValueExpression(qualelia.HD.Common.Properties.Resources.NewValueText);
                        break;
                }
                return expr;
            }

            public ValueExpression(float value)
            {
                Type = SignalType.Analog;
                Float = value;
            }
            public ValueExpression(bool value)
            {
                Type = SignalType.Digital;
                Float = value ? 1 : 0;
            }
            public ValueExpression(string value)
            {
                Type = SignalType.Text;
                Text = value;
            }

            /// <summary>
            /// Any nonzero Float reads as true; setting it stores exactly 1 or 0.
            /// </summary>
            public bool Bool
            {
                get { return Float != 0; }
                set { Float = value ? 1 : 0; }
            }

            public override SignalType GetSignalType()
            {
                return Type;
            }
            /// <summary>
            /// The copy is rebuilt through the constructor for its type, so a Digital value holding
            /// Float 2 clones to Float 1, and the fields that type does not use are reset.
            /// </summary>
            public override RightHandExpression Clone()
            {
                switch (Type)
                {
                    case SignalType.Analog:
                        return new ValueExpression(Float);
                    case SignalType.Digital:
                        return new ValueExpression(Float != 0);
                    default:
                        return new ValueExpression(Text);
                }
            }

            /// <summary>
            /// Compares all three fields, so a Digital Float of 2 and one of 1 are unequal even
            /// though both read as true through Bool.
            /// </summary>
            public override bool Equals(RightHandExpression other)
            {
                ValueExpression exp = other as ValueExpression;
                return exp != null && Type == exp.Type && Float == exp.Float && Text == exp.Text;
            }
            public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
            {
                if (outerTag)
                    xmlOut.WriteStartElement("Value");

                XmlHelper.AddElement(xmlOut, "Type", (int)Type);

                // Analog and Digital both write Float as a double under their own element name;
                // every other type writes Text.
                switch (Type)
                {
                    case SignalType.Analog:
                        XmlHelper.AddElement(xmlOut, "Analog", (double)Float); break;
                    case SignalType.Digital:
                        XmlHelper.AddElement(xmlOut, "Digital", (double)Float); break;
                    default:
                        XmlHelper.AddElement(xmlOut, "Text", Text); break;
                }

                if (outerTag)
                    xmlOut.WriteEndElement();
            }
            public static new ValueExpression LoadFromXml(XmlNode XmlIn, bool outerTag)
            {
                if (outerTag)
                    XmlIn = XmlIn["Value"];

                SignalType type = (SignalType)XmlHelper.LoadElementInt(XmlIn, "Type", 0);
                switch (type)
                {
                    case SignalType.Analog:
                        return new ValueExpression((float)XmlHelper.LoadElementDouble(XmlIn, "Analog", 0));
                    case SignalType.Digital:
                        // Any nonzero stored number becomes true, which stores Float as 1.
                        return new ValueExpression(XmlHelper.LoadElementDouble(XmlIn, "Digital", 0) != 0);
                    default:
                        return new ValueExpression(XmlHelper.LoadElementString(XmlIn, "Text", ""));
                }
            }
        }

    }
}
