/*
 * Parses an expression string, read through a raw char pointer, into a tree of Expression nodes
 * and evaluates that tree over time ranges. The parsing constructor reads operands with
 * ParseArgument and operators with ParseOperator, and orders them by precedence with a stack. It
 * then folds the resulting postfix list into nested nodes, so that each node holds one function
 * and its operand items. Optimize folds constant subtrees, and GenerateRange or CreateRange
 * evaluate the children first and pass their iterators to the node's function. The result is kept
 * in channelData until Clear. DummyChannelData gives CreateRange a channelData that reports only
 * the time base and result type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using qualelia.Utility;

namespace qualelia.Expressions
{
	/// <summary>
	/// A node of the parsed tree: items holds the operands in source order, and function combines
	/// them. A node with a null function wraps a single operand and only passes it through.
	/// </summary>
	public class Expression : ExpressionItem, IIndicatorExpression
	{
		protected ArrayList items;
		/// <summary>
		/// Text from the parse position up to the terminating null character, used as the name of
		/// the result buffer; nodes built by the protected constructor leave it null.
		/// </summary>
		protected string expression;
		protected IExpressionFunction function;
		/// <summary>
		/// Set by the first CreateRange or GenerateRange and reset by Clear; while it is set,
		/// GenerateRange works with the existing channelData instead of building a new buffer.
		/// </summary>
		protected bool bInitialized;
		/// <summary>
		/// Null until Digital or IsText first asks for it; CalcResultType fills it, and Clear does
		/// not reset it.
		/// </summary>
		private ResultTypeEnum? resultType; //caching result

		/// <summary>
		/// Parses operands and binary operators up to the end of the text or the first character
		/// that is neither, and leaves p there so a caller can check for ) or a comma. An error is
		/// returned through rawExpressionException and leaves the node partly built.
		/// </summary>
		internal unsafe Expression(ref char* p, ExpressionManager manager, out RawExpressionException rawExpressionException)
			: base(manager)
		{
			expression = new string(p);

			items = new ArrayList(4);
			ParseArgument(ref p, out rawExpressionException);
			if (rawExpressionException != null) return;

			int op = ParseOperator(ref p);
			// A single operand with no operator keeps function null and one item, which Optimize
			// unwraps.
			if (op < 0) return;

			Stack<int> functions = new Stack<int>(); //vector corresponds to functions
			while (op >= 0)
			{
				// Shunting-yard step: pending operators of equal or higher precedence are emitted
				// before the new one is pushed, which makes equal-precedence operators
				// left-associative. If * has higher precedence than +, the text 1*2+3 gives the
				// postfix list 1 2 * 3 +.
				while (functions.Count != 0 && FunctionTable.Operators[op].Precedence <= FunctionTable.Operators[functions.Peek()].Precedence)
				{
					items.Add(FunctionTable.CreateFunction(FunctionTable.Operators[functions.Pop()]));
				}
				functions.Push(op);

				ParseArgument(ref p, out rawExpressionException);
				if (rawExpressionException != null) return;

				op = ParseOperator(ref p);
			}

			//functions remaining on stack
			while (functions.Count > 0)
			{
				items.Add(FunctionTable.CreateFunction(FunctionTable.Operators[functions.Pop()]));
			}

			// Folds the postfix list into nodes, except for its last entry, the last operator
			// flushed above, which becomes this node's function. Each earlier function pops two
			// operands, reverses them to restore source order and pushes a new binary node. For 1
			// 2 3 * + the stack ends as 1 and the node 2*3, and this node becomes their sum.
			Stack stack = new Stack(); //vector corresponds to operands
			for (int i = 0; i < items.Count - 1; ++i)
			{
				if (items[i] is IExpressionItem)
				{
					stack.Push(items[i]);
				}
				else if (items[i] is IExpressionFunction)
				{
					ArrayList ops = new ArrayList();
					ops.Add(stack.Pop());
					ops.Add(stack.Pop());
					ops.Reverse();
					Expression eNew = new Expression(manager, ops, items[i] as IExpressionFunction);
					stack.Push(eNew);
				}
			}

			function = items[items.Count - 1] as IExpressionFunction;
			if (!CheckFunction(function, p, ref rawExpressionException)) return;
			
			// The stack now holds this node's two operands with the right one on top; popping and
			// then reversing restores left-to-right order.
			items.Clear();
            while (stack.Count > 0)
            {
                items.Add(stack.Pop());
            }
			items.Reverse();
		}

		/// <summary>
		/// Builds a node from operands that are already parsed; used for folded operators, unary
		/// minus and function calls.
		/// </summary>
		protected Expression(ExpressionManager manager, ArrayList items, IExpressionFunction function)
			: base(manager)
		{
			this.items = items;
			this.function = function;
		}

		/// <summary>
		/// Children are optimized first, so folding works bottom-up and a whole constant subtree
		/// collapses into one constant.
		/// </summary>
		public IExpressionItem Optimize()
		{
			for (int i = 0; i < items.Count; i++)
			{
				Expression exp = items[i] as Expression;
				if (exp != null)
					items[i] = exp.Optimize();
			}

			if (function == null)
			{
				return (IExpressionItem)items[0]; //function was NOP
			}

			// GetSignalMetadata is resolved here rather than at evaluation. The first argument
			// must be a channel reference and the second a constant, whose value is truncated to
			// an int and cast to ChannelMetaDataType. The call is then replaced by the returned
			// metadata text.
			if (function is GetSignalMetadataFunction)
			{
				if (!(items[0] is ExpressionChannelRef))
					throw new Exception(Localizer.GetString("GetSignalMetadataErrorArgument1"));
				if (!(items[1] is ExpressionConstant))
					throw new Exception(Localizer.GetString("GetSignalMetadataErrorArgument2"));
				
				int metadataType = (int)(items[1] as ExpressionConstant).ConstantValue;
				string channelId = (items[0] as ExpressionChannelRef).Id;
				
				return new ExpressionTextConstant(this.manager.GetChannelMetadata(channelId, (ChannelMetaDataType)metadataType), manager);
			}

			if (!function.CanOptimize)
				return this;

			// A function with no operands is never folded, because bAllConstant starts false for
			// an empty list.
			bool bAllConstant = items.Count > 0;

			foreach (IExpressionItem n in items)
			{
				bAllConstant = bAllConstant && n.Constant;
			}
			if (bAllConstant)
			{
				//Try to generate a range with default constants
				IChannelDataIterator id = this.GenerateRange(new TimeRange(0, 1));
				id.GotoX(0);
				if (Digital)
				{
					return new ExpressionConstant(id.CurrentBool, manager);
				}
				if (IsText)
				{
					return new ExpressionTextConstant(((ITextChannelDataIterator)id).CurrentString, manager);
				}
				return new ExpressionConstant(id.CurrentDouble, manager);
			}
			return this;
		}

		/// <summary>
		/// Skips spaces and tabs only; other whitespace, such as line breaks, is left in place.
		/// Returns p so calls can be chained with a dereference.
		/// </summary>
		protected unsafe char* SkipWhiteSpace(ref char* p)
		{
			while (*p == ' ' || *p == '\t') p++;
			return p;
		}

		/// <summary>
		/// Numbers are parsed with the invariant culture, so the decimal separator is always a dot.
		/// For 2.5e3 the regex matches all five characters, the value is 2500 and p moves past
		/// them. A leading sign is part of the match, so -3 is read here as a constant and not as
		/// unary minus. On failure p stays after any skipped blanks.
		/// </summary>
		protected unsafe bool ParseConstant(ref char* p, out double constant)
		{
			SkipWhiteSpace(ref p);
			string s = new string(p);
			//Hex?
			if (s.StartsWith("0x"))
				return ParseHexConstant(ref p, s.Substring(2), out constant);

			Regex r = new Regex(@"^[+-]?([0-9]*\.?[0-9]+|[0-9]+\.?[0-9]*)([eE][+-]?[0-9]+)?", RegexOptions.CultureInvariant);
			Match m = r.Match(s);
			if (m.Success)
			{
				if (double.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out constant))
				{
					p += m.Value.Length;
					return true;
				}
			}

			constant = 0.0;
			return false;
		}

		/// <summary>
		/// temp is the text after the 0x prefix, which is why p advances by two more than the
		/// matched digits: 0x1F gives 31 and moves p four characters. The digits are read as a
		/// 32-bit int, so 0xFFFFFFFF gives -1, and values that do not fit in 32 bits make the
		/// method return false.
		/// </summary>
		protected static unsafe bool ParseHexConstant(ref char* p, string temp, out double constant)
		{
			Regex r = new Regex(@"^([0-9a-fA-F]+)", RegexOptions.CultureInvariant);
			Match m = r.Match(temp);
			int intConstant;
			if (m.Success)
			{
				if (int.TryParse(m.Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture,
				                 out intConstant))
				{
					constant = (double) intConstant;
					p += (m.Value.Length + 2);
					return true;
				}
			}

			constant = 0.0;
			return false;
		}

		/// <summary>
		/// Reads one operand at p and appends it to items. It tries, in this order: a parenthesized
		/// expression, a number, a [channel], a {placeholder}, a quoted string, a unary minus, and
		/// a call to a built-in or plug-in function. On success p is just past the operand; on
		/// error rawExpressionException is set at the position it refers to.
		/// </summary>
		internal unsafe void ParseArgument(ref char* p, out RawExpressionException rawExpressionException)
		{
			rawExpressionException = null;
			SkipWhiteSpace(ref p);

			// An operand is required here, so end of text is an error, for example after a
			// trailing operator as in 1 +.
			if (*p == 0)
			{
				rawExpressionException = new RawExpressionException(p);
				return;
			}
			
			if (*p == '(')
			{
				++p;
				Expression e = new Expression(ref p, manager, out rawExpressionException);
				if (rawExpressionException != null)
					return;

				// The nested constructor stops at the first character it cannot use, and that
				// character must be the closing parenthesis.
				if (*SkipWhiteSpace(ref p) != ')')
				{
					rawExpressionException = new RawExpressionException(p, Localizer.Format("ErrExpectedCharacter", ')'));
					return;
				}
				++p;
				items.Add(e);
				return;
			}

			double constant;
			if (ParseConstant(ref p, out constant))
			{
				IExpressionItem constantItem = new ExpressionConstant(constant, manager);
				items.Add(constantItem);
				return;
			}

			if (*p == '[')
			{
				// Brackets are counted, so a channel id may contain balanced brackets: [a[b]]
				// gives the id a[b]. Reaching the end of text first leaves pTmp on the terminator
				// and reports a missing ].
				int nesting = 1;
				char* pTmp = p + 1;
				while (*pTmp != 0)
				{
					if (*pTmp == '[')
						++nesting;
					else if (*pTmp == ']')
					{
						--nesting;
						if (nesting == 0)
							break;
					}
					++pTmp;
				}
				if (*pTmp != ']')
				{
					rawExpressionException = new RawExpressionException(p, Localizer.Format("ErrExpectedCharacter", ']'));
					return;
				}

				string s = new String(p + 1, 0, (int) (pTmp - p - 1));
				// An empty id, as in [], is rejected with a generic error.
				if (String.IsNullOrEmpty(s))
				{
					rawExpressionException = new RawExpressionException(p);
					return;
				}

				items.Add(new ExpressionChannelRef(s, manager));
				p = pTmp + 1;
				return;
			}

			if (*p == '{') // placeholder
			{
				// Same bracket counting as for channel ids, with braces; an empty {} is rejected.
				int nesting = 1;
				char* pTmp = p + 1;
				while (*pTmp != 0)
				{
					if (*pTmp == '{')
						++nesting;
					else if (*pTmp == '}')
					{
						--nesting;
						if (nesting == 0)
							break;
					}
					++pTmp;
				}
				if (*pTmp != '}')
				{
					rawExpressionException = new RawExpressionException(p, Localizer.Format("ErrExpectedCharacter", '}'));
					return;
				}

				string s = new String(p + 1, 0, (int) (pTmp - p - 1));
				if (String.IsNullOrEmpty(s))
				{
					rawExpressionException = new RawExpressionException(p);
					return;
				}

				items.Add(new ExpressionPlaceholderRef(s, manager));
				p = pTmp + 1;
				return;
			}

			if (*p == '"')
			{
				string s = ParseStringArgument(ref p, out rawExpressionException);
				if (rawExpressionException != null)
					return;

				// A quoted string wrapped in brackets refers to a text channel and keeps its
				// brackets in the id; any other string becomes a literal text constant.
				if (s.StartsWith("[") && s.EndsWith("]"))
				{
					items.Add(new ExpressionTextChannelRef(s, manager));
				}
				else
				{
					items.Add(new ExpressionTextConstant(s, manager));
				}
				return;
			}

			// Unary minus takes exactly one operand, parsed recursively, so it binds tighter than
			// any binary operator: -[a]*2 becomes (-[a])*2, and --[a] nests two negations. The new
			// operand is the last entry of items, and it is moved into the negation node.
			if (*p == '-')
			{
				++p;
				ParseArgument(ref p, out rawExpressionException);
				if (rawExpressionException != null) return;

				IExpressionFunction funcNeg = FunctionTable.CreateFunction(FunctionTable.UnaryMinInfo);
				if (!CheckFunction(funcNeg, p, ref rawExpressionException))
				    return;
                
                ArrayList list = new ArrayList(1);
                list.Add(items[items.Count - 1]);
                items.RemoveAt(items.Count - 1);

				items.Add(new Expression(manager, list, funcNeg));
				return;
			}

			// Function names are matched case-insensitively as a prefix of the rest of the text.
			// The first table entry followed by optional blanks and ( wins, and an entry whose
			// name matches without a following ( is skipped.
			string toLower = new string(p);
			toLower = toLower.ToLower();
			
			//Are we at a predefined function
			for (int i = 0; i < FunctionTable.Functions.Length; i++)
			{
				FunctionInfo info = FunctionTable.Functions[i];
				if (toLower.StartsWith(info.LowerName))
				{
					//find '('
					char* p2 = p + info.LowerName.Length;
					if (*SkipWhiteSpace(ref p2) == '(')
					{
						p = p2 + 1;

						// Zero-argument functions become leaf items directly. Pi becomes the
						// constant Math.PI, T a time channel reference, and True and False digital
						// constants; any other type adds no item, and only the closing ) is
						// checked.
						if (info.MaxArguments == 0)
						{
							//no arguments; add corresponding channel
							switch (info.type)
							{
								case FunctionType.Pi:
									items.Add(new ExpressionConstant(Math.PI, manager));
									break;
								case FunctionType.T:
									items.Add(new ExpressionTimeChannelRef(manager));
									break;
                                case FunctionType.True:
                                    items.Add(new ExpressionConstant(true, manager));
                                    break;
                                case FunctionType.False:
                                    items.Add(new ExpressionConstant(false, manager));
                                    break;
								default:
									break;
							}
						}
						else
						{
							ArrayList list = new ArrayList();

							int argCount = 1;
							if (info.MinArguments == 0 && *SkipWhiteSpace(ref p) == ')')
								argCount = info.MaxArguments + 1; //empty argument list is allowed; skip the argument loop
							// Each argument is a full nested Expression, which stops at a comma or
							// ). With MaxArguments 2, f(1,2,3) consumes the comma after 2 and
							// leaves the loop with argCount 3; the ) check then fails at 3.
							while (argCount <= info.MaxArguments)
							{
								IExpressionItem item = new Expression(ref p, manager, out rawExpressionException);
								if (rawExpressionException != null)
								{
									// An empty list such as f() makes the first nested parse fail
									// with no specific message. That failure is turned into a
									// missing-parameter error reporting zero parameters given.
									if (string.IsNullOrEmpty(rawExpressionException.SpecificMessage) && argCount == 1 && info.MinArguments > 0)
									{
										//empty parameter list but we need parameters
										rawExpressionException = RawExpressionException.CreateMissingParameterException(p, info, argCount - 1);
									}
									return;
								}
								list.Add(item);

								if (*SkipWhiteSpace(ref p) != ',')
								{
									// Too few arguments: with MinArguments 2, f(1) reports one
									// parameter given.
									if (argCount < info.MinArguments)
									{
										rawExpressionException = RawExpressionException.CreateMissingParameterException(p, info, argCount);
										return;
									}
									break;
								}
								else
								{
									//Next argument
									++p;
								}
								++argCount;
							}

							IExpressionFunction func = FunctionTable.CreateFunction(info, list);
							if (!CheckFunction(func, p, ref rawExpressionException))
							    return;

							items.Add(new Expression(manager,list, func));
						}
						if (*SkipWhiteSpace(ref p) != ')')
						{
							rawExpressionException = new RawExpressionException(p, Localizer.Format("ErrExpectedCharacter", ')'));
							return;
						}
						++p;
						return;
					}
				}
			}

			//Is this a dynamic plug-in function
			for (int i = 0; i < FunctionTable.PluginFunctions.Count; i++)
			{
				// Plug-in functions are tried only after all built-in names, so a built-in wins on
				// a name clash. Matching and argument parsing follow the built-in rules, except
				// that a plug-in with MaxArguments 0 still becomes a node, with an empty operand
				// list.
				PluginInfo info = (PluginInfo)FunctionTable.PluginFunctions.GetByIndex(i);
				for (int j = 0; j < info.Functions.Length; j++)
				{
					PluginFunctionInfo funcInfo = info.Functions[j];
					string s = funcInfo.Name.ToLower();
					if (toLower.StartsWith(s))
					{
						//find '('
						char* p2 = p + s.Length;
						if (*SkipWhiteSpace(ref p2) == '(')
						{
							p = p2 + 1;

							ArrayList list = new ArrayList();
							if (funcInfo.MaxArguments > 0)
							{
								int argCount = 1;
								if (funcInfo.MinArguments == 0 && *SkipWhiteSpace(ref p) == ')')
									argCount = funcInfo.MaxArguments + 1; //empty argument list is allowed; skip the argument loop
								while (argCount <= funcInfo.MaxArguments)
								{
									IExpressionItem item = new Expression(ref p, manager, out rawExpressionException);
									if (rawExpressionException != null)
									{
										if (string.IsNullOrEmpty(rawExpressionException.SpecificMessage) && argCount == 1 && funcInfo.MinArguments > 0)
										{
											//empty parameter list but we need parameters
											rawExpressionException = RawExpressionException.CreateMissingParameterException(p, funcInfo, argCount - 1);
										}
										return;	
									}
									list.Add(item);

									if (*SkipWhiteSpace(ref p) != ',')
									{
										if (argCount < funcInfo.MinArguments)
										{
											rawExpressionException = RawExpressionException.CreateMissingParameterException(p, funcInfo, argCount);
											return;
										}
										break;
									}
									else
									{
										//Next argument
										++p;
									}
									++argCount;
								}
							}
							// The function instance is created through the plug-in manager, using
							// the key of the plug-in entry and the function name.
							string pluginFunctionId = (string) FunctionTable.PluginFunctions.GetKey(i);
							IExpressionFunction func = FunctionTable.PluginManager.CreateFunction(pluginFunctionId, funcInfo.Name);
							if (!CheckFunction(func, p, ref rawExpressionException))
							    return;
							items.Add(new Expression(manager, list, func));

							if (*SkipWhiteSpace(ref p) != ')')
							{
								rawExpressionException = new RawExpressionException(p, Localizer.Format("ErrExpectedCharacter", ')'));
								return;
							}
							++p;
							return;
						}
					}
				}
			}

            // Nothing matched. A name ending at the first ( or space is quoted in the message, so
            // foo(1) gives Function foo is unknown; otherwise the message stays empty.
            string specificMessage = "";
		    string rest = new string(p);
            if(rest.Length > 0)
            {
                int pos = rest.IndexOfAny(new char[] { '(', ' ' });
                if (pos > 0)
                {
                    specificMessage = string.Format("Function {0} is unknown.", rest.Substring(0, pos));  
                }
            }
		    rawExpressionException = new RawExpressionException(p, specificMessage);
        }

		/// <summary>
		/// Returns the index of the operator in FunctionTable.Operators and moves p past it, or
		/// returns -1 with p left after the skipped blanks. Matching is by lowercase prefix in
		/// table order, so an entry that is a prefix of a later one shadows it.
		/// </summary>
		protected unsafe int ParseOperator(ref char* p)
		{
			SkipWhiteSpace(ref p);

			if (*p == 0)
				return -1;
			
			string toLower = new string(p);
			toLower = toLower.ToLower();

			//test whether p points to an operator
			for (int i = 0; i < FunctionTable.Operators.Length; i++)
			{
				FunctionInfo info = FunctionTable.Operators[i];
				if (toLower.StartsWith(info.LowerName))
				{
					p += info.LowerName.Length;
					return i;
				}
			}

			//no operator found
			return -1;
		}

		/// <summary>
		/// Reads a double-quoted string starting at p, where a doubled quote inside stands for one
		/// quote. For the seven characters "ab""c" the result is ab"c, and p moves past all seven.
		/// A missing closing quote sets the error and returns null.
		/// </summary>
		internal unsafe string ParseStringArgument(ref char* p, out RawExpressionException rawExpressionException)
		{
			rawExpressionException = null;
			if (*SkipWhiteSpace(ref p) != '\"')
			{
				rawExpressionException = new RawExpressionException(p);
				return null;
			}
			++p;

			string s = new string(p);
			
			int start = 0; //search an empty quote
			int nQuotes = 0; //read corresponding quotes
			int pos;
			while (true)
			{
				pos = s.IndexOf('\"', start);
				if (pos < 0)
				{
					rawExpressionException = new RawExpressionException(p);
					return null;
				}
				if (s.Length > pos + 1 && s[pos + 1] == '\"')
				{
					s = s.Remove(pos, 1);
					start = pos + 1; //search after the quote
					++nQuotes;
				}
				else
					break; //reject the rest 
			}

			s = s.Substring(0, pos);
			// nQuotes becomes the number of source characters consumed after the opening quote:
			// the removed duplicate quotes, the kept text and the closing quote.
			nQuotes += s.Length + 1;
			p += nQuotes;

			return s;
		}

		/// <summary>
		/// Rejects a function that could not be created, and one whose name the manager's filter
		/// does not allow; a null filter allows every function.
		/// </summary>
		private unsafe bool CheckFunction(IExpressionFunction f, char* p, ref RawExpressionException exception)
		{
		    if (f == null)
		    {
		        exception = new RawExpressionException(p);
		        return false;
		    }

		    if (manager.FilterFunctions != null && !manager.FilterFunctions.IsAllowed(f.Name))
		    {
                exception = RawExpressionException.CreateFunctionException(p, f);
                return false;
		    }

		    return true;
		}

		#region IExpressionItem Members
		/// <summary>
		/// Returns the operand at itemIndex, or null past the end of items.
		/// </summary>
		public IExpressionItem GetItem(int itemIndex)
		{
			if (items == null || itemIndex >= items.Count)
				return null;
			return items[itemIndex] as IExpressionItem;
		}

		/// <summary>
		/// Writes the result straight into the caller's inserter instead of into a buffer of this
		/// node. The DummyChannelData lets channelData report only the time base and result type;
		/// its AvailableTime, iterator and inserter throw.
		/// </summary>
		public override void CreateRange(TimeRange range, IChannelDataInserter inserter)
		{
			if (!bInitialized)
			{
				bInitialized = true;
				channelData = new DummyChannelData(xBase, Digital, IsText); //Everyone can insert into it
			}
			CalculateRange(range, inserter);
		}

		/// <summary>
		/// The first call builds a typed buffer for range, evaluates into it and returns an
		/// iterator. Later calls reuse the buffer when it covers the whole request. With data for 0
		/// to 100, a request for 50 to 150 differs from the intersection 50 to 100, so the buffer
		/// is reinitialized and recalculated for 50 to 150.
		/// </summary>
		public override IChannelDataIterator GenerateRange(TimeRange range)
		{
			if (!bInitialized)
			{
				bInitialized = true;

				if (channelData == null)
				{
					if (Digital)
						channelData = new DigitalDataBuffer(expression, xBase);
					else if (IsText)
					{
						channelData = new TextDataBuffer(expression, xBase);
					}
					else
						channelData = new AnalogDataBuffer(expression, xBase);
				}
			    ((DataBuffer)channelData).Initialize(range);
				CalculateRange(range, ((DataBuffer)channelData).CreateInserter());
				
				// CalculateRange sets channelData to null when a child yields no iterator.
				if (channelData != null)
					return channelData.CreateIterator(range);
			}
			else if (channelData != null)
			{
				bInitialized = true;
				IChannelDataIterator it = null;
				TimeRange availableTimeRange = channelData.AvailableTime;
				TimeRange requestedTimeRange = range;
				// TimeRange appears to be a value type, so Intersect changes only the copy; the
				// buffer is reused only when it covers the entire request.
				requestedTimeRange.Intersect(availableTimeRange);
				if (requestedTimeRange != range)
				{
					//we need to recalculate, as the available time range is not sufficient
                    ((DataBuffer)channelData).Initialize(range);
                    CalculateRange(range, ((DataBuffer)channelData).CreateInserter());
					if (channelData != null)
						it = channelData.CreateIterator(range);
				}
				else
				{
					it = channelData.CreateIterator(range);
				}

				return it;
			}

			// Reached when an earlier evaluation left channelData null; the method keeps returning
			// null until Clear resets bInitialized.
			return null;
		}

		/// <summary>
		/// Children are evaluated first, in operand order, and their iterators are passed to the
		/// function in that order. If any child returns null, the function is not called and
		/// channelData is dropped.
		/// </summary>
		protected void CalculateRange(TimeRange range, IChannelDataInserter inserter)
		{
			IChannelDataIterator[] it = new IChannelDataIterator[items.Count];
			for (int idxItem = 0; idxItem < items.Count; idxItem++)
			{
				ExpressionItem itm = (ExpressionItem)items[idxItem];
				it[idxItem] = itm.GenerateRange(range);
				if (it[idxItem] == null)
				{
					channelData = null;
					return;
				}
			}

			function.Evaluate(range, inserter, it);
		}
		/// <summary>
		/// Resets the function's internal state and each child, and drops the buffer so the next
		/// GenerateRange rebuilds it; the cached result type is kept. A node that was never
		/// evaluated is left untouched, children included.
		/// </summary>
		public override void Clear()
		{
			if (!bInitialized)
				return;

			function.Reset();

			foreach (var it in items)
			{
				((IExpressionItem)it).Clear();
			}

			channelData = null;
			bInitialized = false;
		}

		/// <summary>
		/// A function counts as retentive if it implements either retentive interface;
		/// RetentiveState reads and writes that state.
		/// </summary>
		public bool IsRetentive()
		{
			return function is IRetentiveFunction ||
			       function is IRetentiveStateFunction;
		}

		/// <summary>
		/// State-based functions take precedence over value-based ones. Values are written and read
		/// with the invariant culture, so 1.5 round-trips as 1.5, and text that does not parse sets
		/// the value to 0.0. With neither interface the getter returns an empty string and the
		/// setter does nothing.
		/// </summary>
		public string RetentiveState
		{
			get
			{
				IRetentiveStateFunction retentiveStateFunc = function as IRetentiveStateFunction;
				if (retentiveStateFunc != null)
					return retentiveStateFunc.RetentiveState;

				IRetentiveFunction retentiveFunc = function as IRetentiveFunction;
				if (retentiveFunc != null)
				{
					return retentiveFunc.RetentiveValue.ToString(CultureInfo.InvariantCulture);
				}

				return string.Empty;
			}
			set
			{
				IRetentiveStateFunction retentiveStateFunc = function as IRetentiveStateFunction;
				if (retentiveStateFunc != null)
				{
					retentiveStateFunc.RetentiveState = value;
					return;
				}

				IRetentiveFunction retentiveFunc = function as IRetentiveFunction;
				if (retentiveFunc != null)
				{
					double val;
					if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
						retentiveFunc.RetentiveValue = val;
					else
						retentiveFunc.RetentiveValue = 0.0;
				}
			}
		}

		/// <summary>
		/// Walks the operands; the base ExpressionItem adds nothing, so names come only from item
		/// types that override this.
		/// </summary>
		public override void GetPlaceholders(HashSet<string> placeholders)
		{
			foreach (var it in items)
			{
				var exprItem = it as IExpressionItem;
				if (exprItem != null)
					exprItem.GetPlaceholders(placeholders);
			}
		}

		/// <summary>
		/// Same walk as GetPlaceholders, collecting channel ids into the set passed in.
		/// </summary>
		public override void GetDependentChannels(HashSet<string> placeholders)
		{
			foreach (var it in items)
			{
				var exprItem = it as IExpressionItem;
				if (exprItem != null)
					exprItem.GetDependentChannels(placeholders);
			}
		}

		/// <summary>
		/// Picks the result type in one of three ways. A pass-through node takes its operand's
		/// type, a node not yet evaluated asks the function given the operands, and an evaluated
		/// node reads its buffer. None stands for a numeric result, since Digital and IsText both
		/// return false for it.
		/// </summary>
		private void CalcResultType()
		{
			resultType = ResultTypeEnum.None;
			
			if (function == null && items.Count == 1) 
			{
				IExpressionItem item = items[0] as IExpressionItem;
				if (item != null)
				{
					if (item.Digital)
						this.resultType = ResultTypeEnum.Digital;
					else if (item.IsText)
						this.resultType = ResultTypeEnum.Text;
				}
			}
			else if (channelData == null)
			{
				if (function != null)
				{
					ResultTypeEnum res = function.GetResultType(items);
					if (res == ResultTypeEnum.Digital)
						this.resultType = ResultTypeEnum.Digital;
					else if (res == ResultTypeEnum.Text)
						this.resultType = ResultTypeEnum.Text;
				}
			}
			else
			{
				if (channelData.Digital)
					this.resultType = ResultTypeEnum.Digital;
				else if (channelData.IsText)
					this.resultType = ResultTypeEnum.Text;
			}
		}


		/// <summary>
		/// Computed on first access and cached, so the answer does not follow later changes to
		/// channelData.
		/// </summary>
		public override bool Digital
		{
			get
			{
				if (!resultType.HasValue)
					CalcResultType();
				return resultType == ResultTypeEnum.Digital;
			}
		}

		public override bool IsText
		{
			get
			{
				if (!resultType.HasValue)
					CalcResultType();
				return resultType == ResultTypeEnum.Text;
			}
		}


		/// <summary>
		/// Before a buffer exists, the time base comes from the function applied to the operands.
		/// Setting it pushes the value down to every operand and to the buffer.
		/// </summary>
		public override int xBase
		{
			get
			{
				if (channelData == null)
					return function.GetXBase(items);
				return channelData.xBase;
			}
			set
			{
				foreach (object it in items)
				{
					((IExpressionItem)it).xBase = value;
				}
				if (channelData != null)
					channelData.xBase = value;
			}
		}

		/// <summary>
		/// With null Nodes, only the operands' results are combined. Otherwise one tree node is
		/// added, holding the operands' nodes followed by a node for the function name, and its
		/// image shows whether all operands passed.
		/// </summary>
		public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			bool bOk = true;
			if (Nodes == null)
			{
				foreach (object it in items)
				{
					bool n = ((IExpressionItem)it).Diagnose(null, ref idHistory);
					bOk &= n;
				}
				return bOk;
			}

			TreeNode node = new TreeNode("");

			foreach (object it in items)
			{
				bool n = ((IExpressionItem)it).Diagnose(node.Nodes, ref idHistory);
				bOk &= n;
			}

			node.Nodes.Add(new TreeNode(function.Name, DiagnoseTreeImageList.Math, DiagnoseTreeImageList.Math));

			int imgIndex = bOk ? DiagnoseTreeImageList.TimeExprOk : DiagnoseTreeImageList.TimeExprNok;
			node.ImageIndex = imgIndex;
			node.SelectedImageIndex = imgIndex;

			Nodes.Add(node);

			return bOk;
		}

		/// <summary>
		/// True only when every operand is valid; a node with no operands is valid.
		/// </summary>
		public override bool Valid
		{
			get
			{
				foreach (var it in items)
				{
					if (!((IExpressionItem)it).Valid) return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Reports the warning of the first operand, in order, that has ambiguous references.
		/// </summary>
		public override bool HasAmbiguousReferences(out string warningText)
		{
			foreach (var it in items)
			{
				if (((IExpressionItem)it).HasAmbiguousReferences(out warningText))
					return true;
			}
			warningText = null;
			return false;
		}

		public override bool IsTempDisabled()
		{
			foreach (var it in items)
			{
				if (((IExpressionItem)it).IsTempDisabled())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only functions deriving from ExpressionFunction can rebuild the text from their
		/// operands; for others the result is empty.
		/// </summary>
		public override string GetFullExpression(IFullExpressionHelper helper)
		{
			ExpressionFunction f = function as ExpressionFunction;
			if (f != null)
			{
				return f.GetFullExpression(items, helper);
			}
			return string.Empty;
		}

		/// <summary>
		/// Passes the snapshot end to every operand and to the function that accept it, operands
		/// first.
		/// </summary>
		public void SetSnapshotEnd(long xEnd)
		{
			foreach (var it in items)
			{
				IIndicatorExpression item = it as IIndicatorExpression;
			    if (item != null)
					item.SetSnapshotEnd(xEnd);
			}
			IIndicatorExpression f = function as IIndicatorExpression;
			if (f != null)
				f.SetSnapshotEnd(xEnd);
		}

		/// <summary>
		/// Acts only on a performance counter call whose three arguments, category, counter and
		/// instance, are all text constants. It creates a PerformanceCounter with them and disposes
		/// it at once, and any exception is discarded.
		/// </summary>
		public void Preload()
		{
			if (items == null)
				return;

			if (function is PerformanceCounterFunction)
			{
				if (items.Count == 3)
				{
					var cat = items[0] as ExpressionTextConstant;
					if (cat != null)
					{
						var counter = items[1] as ExpressionTextConstant;
						if (counter != null)
						{
							var instance = items[2] as ExpressionTextConstant;
							if (instance != null)
							{
								try
								{
									using(var pc = new System.Diagnostics.PerformanceCounter(cat.text, counter.text, instance.text))
									{
										//do nothing, just create
									}
								}
// ReSharper disable once EmptyGeneralCatchClause
								catch
								{
									//ignore
								}
							}
						}
					}
				}
			}
		}

		#endregion //IExpressionItem Members
	} //Expression

	/// <summary>
	/// Channel data with no samples: it holds only the time base and result type given at
	/// construction, ignores writes to Id, and throws InvalidOperationException for AvailableTime,
	/// CreateIterator and CreateInserter.
	/// </summary>
	internal class DummyChannelData : IChannelData
	{
		public DummyChannelData(int xbase, bool dig, bool bText)
		{
			xBase = xbase;
			Digital = dig;
			IsText = bText;
		}

		public string Id
		{
			get { return "Dummy"; }
			set {  }
		}

		public int xBase { get; set; }

		public bool Digital { get; private set; }
		public bool IsText { get; private set; }

		public TimeRange AvailableTime
		{
			get { throw new InvalidOperationException("Not expected"); }
		}

		public IChannelDataIterator CreateIterator(TimeRange range)
		{
			throw new InvalidOperationException("Not expected"); 
		}

		public IChannelDataInserter CreateInserter()
		{
			throw new InvalidOperationException("Not expected");
		}
	} //DummyChannelData
} //namespace qualelia.Expressions
