/*
 * Base for the items of an expression tree, holding the manager and an optional channelData that
 * the default members read. Without channelData an item is neither digital nor text, has time base
 * 10000, yields no iterator and is not valid. Subclasses supply the data or override these
 * members, and CreateRange copies an item's own samples into another inserter.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using qualelia.Expressions.Data;

namespace qualelia.Expressions
{
	public class ExpressionItem : IExpressionItem
	{
		protected ExpressionManager manager;
		protected IChannelData channelData;

		public ExpressionItem(ExpressionManager manager)
		{
			this.manager = manager;
			channelData = null;
		}

		/// <summary>
		/// Returns null when no data is attached, which Expression.CalculateRange treats as a
		/// failed operand.
		/// </summary>
		public virtual IChannelDataIterator GenerateRange(TimeRange range)
		{
			if (channelData != null)
				return channelData.CreateIterator(range);
			return null;
		}

		public virtual void GetPlaceholders(HashSet<string> placeholders)
		{
		}
		public virtual void GetDependentChannels(HashSet<string> channels)
		{
		}

		/// <summary>
		/// Copies this item's samples that fall inside range into inserter: one value per iterator
		/// step, from range.Begin while CurrentX is below range.End.
		/// </summary>
		public virtual void CreateRange(TimeRange range, IChannelDataInserter inserter)
		{
			IChannelDataIterator it = GenerateRange(range);
			if (it == null)
				return;

			if (Digital)
			{
				long x = range.Begin;
				it.GotoX(x);
				while (!it.IsEob() && it.CurrentX < range.End)
				{
					inserter.Add(it.CurrentBool);
					it.Next();
				}
			}
			else
			{
				// Text samples carry their own x positions and are copied one string at a time,
				// stopping at the first string that starts at or after range.End. An iterator that
				// is not a text iterator falls through to the numeric copy.
				if (IsText)
				{
					var txt = it as ITextChannelDataIterator;
					if (txt != null)
					{
						txt.GotoX(range.Begin);
						while (!txt.IsEob())
						{
							if (txt.CurrentStringX >= range.End)
								return;
							inserter.Add(txt.CurrentString, txt.CurrentStringX);
							long next = txt.NextStringX;
							if (next >= range.End)
								break;
							txt.NextX(next);
						}
						return;
					}
				}
				long x = range.Begin;
				it.GotoX(x);
				while (!it.IsEob() && it.CurrentX < range.End)
				{
					inserter.Add(it.CurrentDouble);
					it.Next();
				}
			}
		}

		public virtual void Clear()
		{
		}

		public virtual bool Digital
		{
			get { return channelData != null ? channelData.Digital : false; }
		}

		public virtual int xBase
		{
			get
			{
				if (channelData != null)
					return channelData.xBase;
				return 10000; //default
			}
			set
			{
				// Compares with the getter, so with no channelData the new value is dropped.
				if (xBase == value)
					return;
				if (channelData != null)
					channelData.xBase = value;
			}
		}

		public virtual bool Constant
		{
			get { return false; }
		}

		public virtual bool IsText
		{
			get { return channelData != null ? channelData.IsText : false; }
		}

		public virtual bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			return true; //ok
		}

		public virtual bool Valid
		{
			get
			{
				// Data that can diagnose itself decides validity, without tree nodes; otherwise an
				// item is valid exactly when it has data.
				var diag = channelData as IChannelDiagnose;
				if (diag != null)
				{
					List<string> idHistory = null;
					return diag.Diagnose(null, ref idHistory);
				}
				return channelData != null;
			}
		}

		public virtual bool HasAmbiguousReferences(out string warningText)
		{
            var amb = channelData as IChannelAmbiguousReference;
		    if (amb != null && amb.IsAmbiguous)
		    {
		        warningText = amb.GetAmbiguousWarningText();
		        return true;
		    }
		    warningText = null;
			return false;
		}

		public virtual bool IsTempDisabled()
		{
			var tmp = channelData as ITempDisabledChannel;
			return tmp != null && tmp.TempDisabled;
		}

		public virtual string GetFullExpression(IFullExpressionHelper helper)
		{
			if (channelData == null || helper == null)
				return string.Empty;
			return helper.GetFullExpression(helper, channelData);
		}
	}
}
