/*
 * Routes named reads, writes, events and streams from the virtual interface to the handler that
 * owns the name. That handler is a remote tool monitor, the main form itself, or one of the Card
 * forms in LORREVEXForms. Each public entry point first asks IsRemoteToolmonitor, then strips an
 * optional ".Store" or ".Stored" suffix via GetStored, then probes handlers in query mode, where
 * the protected overloads only count matches without acting. The main form is asked first; cards
 * are asked only if it claims nothing, narrowed by a card prefix that GetCardName removes. Exactly
 * one claimant must exist, and the action is then repeated on it with query set to false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	public partial class MainForm : LORREVEXForm
	{
		#region Set
		/// <summary>
		/// Writes a value by name in two passes: a query pass that counts claimants without
		/// changing anything, then an execute pass on the single owner. When no handler claims the
		/// name as a value, the request is retried as an event, so setting "Name" fires the event
		/// "Name" if one exists. SetEvent then throws NameNotDefinedException if nothing claims it
		/// there either.
		/// </summary>
		public void SetValue(string name, string value, bool disableTrace, string traceInfo)
		{
			// Logged before any work, so the request appears in the trace even when it later
			// fails.
			if (Logger.TraceVirtualInterface() && !disableTrace)
				VirtualInterface.AddLogLine(new[] { name, value }, Color.Green, traceInfo);

			try
			{
				string toolmonitorName;
				// IsRemoteToolmonitor may rewrite name through ref. When it returns true the
				// request goes to the remote overload and none of the local lookup runs.
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					SetValue(toolmonitorName, name, value);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					// Example: "Speed.Store" gives shortName "Speed" and store true. Without the
					// suffix, shortName stays equal to name and store is false.
					bool store = GetStored(name, ref shortName, "Store");
					int count = SetValue(name, value, true, store);
					// Cards are asked only when the main form's own handler claimed nothing, so a
					// name the form defines shadows any card name spelled the same way.
					if (count == 0)
					{
						// GetCardName strips a leading "Card." prefix from shortName. An empty
						// result means no prefix matched, and every card that has parameters is
						// asked.
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							// Card and any subclass pass this test; other form types are skipped.
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								// Cards without CardParameter are never asked.
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										// Query mode only counts matches; the card does not change
										// state here.
										int c = card.SetValue(shortName, value, true, store);
										if (c > 0)
										{
											// Holds the index into LORREVEXForms of the claiming
											// card. counter advances for every form, not only
											// cards, so the index is valid for LORREVEXForms[pos].
											pos = counter;
											count += c;
											// The second claimant raises the exception at once.
											// For example, two cards both defining "Speed" with no
											// card prefix in the name end the loop here.
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					if (count == 0)
					{
						// With no claimant anywhere, the name is treated as an event. The return
						// skips the execute pass below. This call passes false for disableTrace
						// and "SetEvent" as trace info, whatever this call received.
						SetEvent(name, false, "SetEvent");
						return;
					}
					else if (pos == -1)
					{
						// pos still -1 with a nonzero count means the main form claimed the name,
						// so it executes the write itself. Any result other than 1 counts as a
						// failure.
						if (SetValue(shortName, value, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
					else
					{
						// Execute pass on the card recorded during the query loop, using the
						// prefix-stripped shortName.
						if (((Card)LORREVEXForms[pos]).SetValue(shortName, value, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is replaced by what Logger.RemoveTargetInvocationException
				// returns. That result is what gets traced and rethrown.
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				throw ex;
			}
		}

		/// <summary>
		/// Hands a DataSet to the first ReportView whose card name or default name matches the
		/// prefix of name. With no recognised prefix, the first ReportView that has card parameters
		/// receives it. Only the card prefix is used; the rest of name is ignored. There is no
		/// duplicate check. Throws when no ReportView qualifies.
		/// </summary>
		public void RegisterUserData(string name, DataSet dataSet)
		{
			string shortName = name;
			string cardName = GetCardName(ref shortName);
			foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
			{
				if (typeof(ReportView).IsAssignableFrom(lorrevexForm.GetType()))
				{
					ReportView reportView = (ReportView)lorrevexForm;
					if (reportView.CardParameter != null)
						if (cardName == string.Empty || reportView.CardParameter.CardName == cardName || reportView.CardParameter.DefaultName == cardName)
						{
							reportView.RegisterUserData(dataSet);
							return;
						}
				}
			}
			throw new Exception(string.Format("Can't register user data for \"{0}\"", name));
		}

		/// <summary>
		/// Same lookup as the DataSet overload, for any IEnumerable source.
		/// </summary>
		public void RegisterUserData(string name, IEnumerable enumerable)
		{
			string shortName = name;
			string cardName = GetCardName(ref shortName);
			foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
			{
				if (typeof(ReportView).IsAssignableFrom(lorrevexForm.GetType()))
				{
					ReportView reportView = (ReportView)lorrevexForm;
					if (reportView.CardParameter != null)
						if (cardName == string.Empty || reportView.CardParameter.CardName == cardName || reportView.CardParameter.DefaultName == cardName)
						{
							reportView.RegisterUserData(enumerable);
							return;
						}
				}
			}
			throw new Exception(string.Format("Can't register user data for \"{0}\"", name));
		}

		/// <summary>
		/// Handles the names the main form owns for writes and returns how many matched, 0 or 1
		/// here. With query true it only reports the match; with query false it also applies the
		/// value. store is not read by these cases.
		/// </summary>
		protected virtual int SetValue(string name, string value, bool query, bool store)
		{
			int count = 0;
			switch (name)
			{
				case "CurrentPreset":
					count++;
					if (!query)
						LoadPresetFromFile(value, true);
					break;
				case "TraceLevel":
					count++;
					if (!query)
						Logger.TraceLevel = (TraceLevel)Enum.Parse(typeof(TraceLevel), value);
					break;
				case "LogLevel":
					count++;
					if (!query)
						Logger.LogLevel = (LogLevel)Enum.Parse(typeof(LogLevel), value);
					break;
			}

			return count;
		}

		/// <summary>
		/// Fires a named event with the same two-pass resolution as SetValue. An unclaimed name
		/// throws NameNotDefinedException instead of falling back to another operation.
		/// </summary>
		public void SetEvent(string name, bool disableTrace, string traceInfo)
		{
			if (Logger.TraceVirtualInterface() && !disableTrace)
				VirtualInterface.AddLogLine(new[] { name }, Color.Green, traceInfo);

			try
			{
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					SetEvent(toolmonitorName, name);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					bool store = GetStored(name, ref shortName, "Store");
					// The form's own events are probed first; a nonzero count skips the card loop.
					int count = SetEvent(shortName, true, store);
					if (count == 0)
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										int c = card.SetEvent(shortName, true, store);
										if (c > 0)
										{
											// Index of the claiming card in LORREVEXForms, used
											// for the execute pass below.
											pos = counter;
											count += c;
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					// Zero claimants after both the form and the cards means the name is unknown.
					// The distinct exception type separates this case from duplicates or a failed
					// execution.
					if (count == 0)
						throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
					else if (pos == -1)
					{
						if (SetEvent(shortName, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
					else
					{
						if (((Card)LORREVEXForms[pos]).SetEvent(shortName, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
				}
			}
			catch (Exception ex)
			{
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				throw ex;
			}
		}

		/// <summary>
		/// Form-level events. Query mode counts without acting, and store is not read by these
		/// cases.
		/// </summary>
		protected virtual int SetEvent(string name, bool query, bool store)
		{
			int count = 0;
			switch (name)
			{
				case "ClearEvents":
					count++;
					if (!query)
						ClearEvents();
					break;
				case "HideMainMenu":
					count++;
					if (!query)
						HideMainMenu(true);
					break;
				case "ShowMainMenu":
					count++;
					if (!query)
						ShowMainMenu();
					break;
			}
			return count;
		}

		#endregion

		#region Get

		/// <summary>
		/// String reads answered by the form itself. GetAttribute may rewrite name through ref, and
		/// its return value is passed on for the "InterfaceType" case. value starts as an empty
		/// string so the out parameter is assigned even when nothing matches or in query mode.
		/// </summary>
		protected virtual int GetValue(string name, out string value, bool query, bool stored)
		{
			int count = 0;
			value = string.Empty;
			string attribute = GetAttribute(ref name);

			switch (name)
			{
				case "CurrentPreset":
					count++;
					if (!query)
						value = currentPreset;
					break;
				case "NextEvent":
					count++;
					if (!query)
						value = GetNextEvent();
					break;
				case "InterfaceType":
					count++;
					if (!query)
						value = GetInterfaceType(attribute).ToString();
					break;
				case "InterfaceNames":
					count++;
					if (!query)
					{
						RegisterVirtualInterfaceNames();
						StringBuilder sb = new StringBuilder();
						List<ValidVirtualInterfaceName> validVirtualInterfaceNames = GetAllValidVirtualInterfaceNames();
						// Each entry becomes "Card.Name:Type;", or "Name:Type;" when the card is
						// empty. For card "C1" and name "Speed", the entry is "C1.Speed:", then
						// the type's ToString, then ";".
						foreach (ValidVirtualInterfaceName validInterfaceName in validVirtualInterfaceNames)
							if (validInterfaceName.Card != string.Empty)
								sb.AppendFormat("{0}.{1}:{2};", validInterfaceName.Card, validInterfaceName.Name, validInterfaceName.InterfaceType);
							else
								sb.AppendFormat("{0}:{1};", validInterfaceName.Name, validInterfaceName.InterfaceType);
						value = sb.ToString();
					}
					break;
			}

			return count;
		}

		/// <summary>
		/// Numeric reads answered by the form. value starts at a fixed constant so the out
		/// parameter is always assigned. "InterfaceType" returns the flag set as its integer value.
		/// </summary>
		protected virtual int GetValue(string name, out double value, bool query, bool stored)
		{
			int count = 0;
			value = -9.99999999E+08;
			string attribute = GetAttribute(ref name);

			switch (name)
			{
				case "EventCount":
					count++;
					if (!query)
						value = GetEventCount();
					break;
				case "InterfaceType":
					count++;
					if (!query)
						value = (int)GetInterfaceType(attribute);
					break;
			}

			return count;
		}

		#endregion
						
		#region SetStream

		/// <summary>
		/// Writes a numeric array by name with the same two-pass owner resolution as SetValue. An
		/// unclaimed name throws NameNotDefinedException.
		/// </summary>
		public void SetStream(string name, double[] value, bool disableTrace, string traceInfo)
		{
			if (Logger.TraceVirtualInterface() && !disableTrace)
			{
				// Only the first 100 elements are logged, followed by "..." when there are more.
				// For 250 elements, items 0 through 99 are logged and then "...".
				string streamValues = string.Empty;
				for (int i = 0; i < Math.Min(100, value.Length); i++)
					streamValues += value[i] + "; ";
				if (value.Length > 100) streamValues += "...";
				VirtualInterface.AddLogLine(new[] { name, streamValues }, Color.Green, traceInfo);
			}

			try
			{
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					SetStream(toolmonitorName, name, value);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					bool store = GetStored(name, ref shortName, "Store");
					int count = SetStream(shortName, value, true, store);
					if (count == 0)
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										int c = card.SetStream(shortName, value, true, store);
										if (c > 0)
										{
											pos = counter;
											count += c;
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					if (count == 0)
						throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
					else if (pos == -1)
					{
						if (SetStream(shortName, value, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
					else
					{
						if (((Card)LORREVEXForms[pos]).SetStream(shortName, value, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
				}
			}
			catch (Exception ex)
			{
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				throw ex;
			}
		}

		/// <summary>
		/// String-array counterpart of the numeric SetStream; a remote target receives it through
		/// SetStringStream.
		/// </summary>
		public void SetStream(string name, string[] value, bool disableTrace, string traceInfo)
		{
			if (Logger.TraceVirtualInterface() && !disableTrace)
			{
				string streamValues = string.Empty;
				for (int i = 0; i < Math.Min(100, value.Length); i++)
					if (value[i].IndexOfAny(new[] { ';', ' ' }) >= 0)
						streamValues += "\"" + value[i] + "\"; ";
					else
						streamValues += value[i] + "; ";
				if (value.Length > 100) streamValues += "...";
				VirtualInterface.AddLogLine(new[] { name, streamValues }, Color.Green, traceInfo);
			}

			try
			{
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					SetStringStream(toolmonitorName, name, value);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					bool store = GetStored(name, ref shortName, "Store");
					int count = SetStream(shortName, value, true, store);
					if (count == 0)
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										int c = card.SetStream(shortName, value, true, store);
										if (c > 0)
										{
											pos = counter;
											count += c;
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					if (count == 0)
						throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
					else if (pos == -1)
					{
						if (SetStream(shortName, value, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
					else
					{
						if (((Card)LORREVEXForms[pos]).SetStream(shortName, value, false, store) != 1)
							throw new Exception(string.Format("Can't set value \"{0}\"", name));
					}
				}
			}
			catch (Exception ex)
			{
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				throw ex;
			}
		}

		/// <summary>
		/// The form owns no numeric streams, so it reports 0 and resolution falls through to the
		/// cards.
		/// </summary>
		protected virtual int SetStream(string name, double[] value, bool query, bool store)
		{
			return 0;
		}

		/// <summary>
		/// Likewise for string streams: 0 here, so only cards can claim the name.
		/// </summary>
		protected virtual int SetStream(string name, string[] value, bool query, bool store)
		{
			return 0;
		}

		#endregion
		#region GetStream

		/// <summary>
		/// Reports which operations a name supports by probing eight operations in query mode with
		/// placeholder arguments (an empty string, empty arrays) and OR-ing the matching flags. For
		/// each operation the form is asked first and the cards only if it claims nothing. A second
		/// card claiming the same operation returns Invalid at once. No ".Store" or ".Stored"
		/// suffix is stripped here.
		/// </summary>
		public VirtualInterfaceType GetInterfaceType(string name)
		{
			// Stays None when nothing claims the name. A name the form handles as both SetValue
			// and GetValue yields SetValue | GetValue.
			VirtualInterfaceType ret = VirtualInterfaceType.None;

			try
			{
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					ret = GetInterfaceType(toolmonitorName, name);
				else
				{
					//SetEvent
					string shortName = name;
					// query is true, so the form's own handlers only count and never act.
					int count = SetEvent(name, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.SetEvent;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.SetEvent(shortName, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.SetEvent;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//SetValue
					shortName = name;
					// shortName is reset from name before each probe because GetCardName stripped
					// the prefix during the previous one.
					count = SetValue(name, String.Empty, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.SetValue;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.SetValue(shortName, string.Empty, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.SetValue;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//SetStream
					shortName = name;
					count = SetStream(name, new double[] { }, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.SetStream;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.SetStream(shortName, new double[] { }, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.SetStream;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//SetStringStream
					shortName = name;
					count = SetStream(name, new string[] { }, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.SetStringStream;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.SetStream(shortName, new string[] { }, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.SetStringStream;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//GetValue
					shortName = name;
					double value;
					// The value from the probe is discarded; only the count matters.
					count = GetValue(name, out value, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.GetValue;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.GetValue(shortName, out value, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.GetValue;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//GetString
					shortName = name;
					string sValue;
					count = GetValue(name, out sValue, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.GetString;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.GetValue(shortName, out sValue, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.GetString;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//GetStream
					shortName = name;
					double[] dValue;
					count = GetStream(name, out dValue, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.GetStream;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.GetStream(shortName, out dValue, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.GetStream;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}

					//GetStringStream
					shortName = name;
					string[] sValues;
					count = GetStream(name, out sValues, true, true);
					if (count != 0)
						ret |= VirtualInterfaceType.GetStringStream;
					else
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								var cardParameter = card.CardParameter;
								if (cardParameter != null)
									if (cardName == string.Empty || cardParameter.CardName == cardName || cardParameter.DefaultName == cardName)
									{
										int c = card.GetStream(shortName, out sValues, true, true);
										if (c > 0)
										{
											ret |= VirtualInterfaceType.GetStringStream;
											count += c;
											if (count > 1) return VirtualInterfaceType.Invalid;
										}
									}
							}
						}
					}
				}
			}
			catch
			{
				// Any exception from a probe, including one thrown by a card handler, turns the
				// whole result into Invalid instead of propagating.
				ret = VirtualInterfaceType.Invalid;
			}

			return ret;
		}

		/// <summary>
		/// Reads a number by name through remote forwarding, ".Stored" suffix detection, and the
		/// query and execute passes. Success is traced in blue after the value is known. On failure
		/// the name and the message are traced before rethrowing.
		/// </summary>
		public double GetValue(string name, bool disableTrace, string traceInfo)
		{
			try
			{
				double ret;
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					ret = GetValue(toolmonitorName, name);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					// Reads look for the suffix "Stored", whereas writes use "Store". For example,
					// "Speed.Stored" reads with stored true.
					bool store = GetStored(name, ref shortName, "Stored");
					int count = GetValue(name, out ret, true, store);
					if (count == 0)
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										int c = card.GetValue(shortName, out ret, true, store);
										if (c > 0)
										{
											pos = counter;
											count += c;
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					if (count == 0)
						throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
					else if (pos == -1)
					{
						if (GetValue(shortName, out ret, false, store) != 1)
							throw new Exception(string.Format("Can't get value \"{0}\"", name));
					}
					else
					{
						if (((Card)LORREVEXForms[pos]).GetValue(shortName, out ret, false, store) != 1)
							throw new Exception(string.Format("Can't get value \"{0}\"", name));
					}
				}

				// Traced only on success, after the value is known, unlike the setters, which log
				// before acting.
				if (Logger.TraceVirtualInterface() && !disableTrace)
					VirtualInterface.AddLogLine(new[] { name, ret.ToString() }, Color.Blue, traceInfo);

				return ret;
			}
			catch (Exception ex)
			{
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
				{
					// The request line is written here because the success trace above was never
					// reached.
					VirtualInterface.AddLogLine(new[] { name }, Color.Blue, traceInfo);
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				}
				throw ex;
			}
		}

		/// <summary>
		/// String counterpart of GetValue, resolved through the string GetValue overloads of the
		/// form and the cards.
		/// </summary>
		public string GetString(string name, bool disableTrace, string traceInfo)
		{
			try
			{
				string ret;
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					ret = GetString(toolmonitorName, name);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					bool store = GetStored(name, ref shortName, "Stored");
					int count = GetValue(shortName, out ret, true, store);
					if (count == 0)
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										int c = card.GetValue(shortName, out ret, true, store);
										if (c > 0)
										{
											pos = counter;
											count += c;
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					if (count == 0)
						throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
					else if (pos == -1)
					{
						if (GetValue(shortName, out ret, false, store) != 1)
							throw new Exception(string.Format("Can't get value \"{0}\"", name));
					}
					else
					{
						if (((Card)LORREVEXForms[pos]).GetValue(shortName, out ret, false, store) != 1)
							throw new Exception(string.Format("Can't get value \"{0}\"", name));
					}
				}

				if (Logger.TraceVirtualInterface() && !disableTrace)
					VirtualInterface.AddLogLine(new[] { name, ret }, Color.Blue, traceInfo);

				return ret;
			}
			catch (Exception ex)
			{
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
				{
					VirtualInterface.AddLogLine(new[] { name }, Color.Blue, traceInfo);
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				}
				throw ex;
			}
		}

		/// <summary>
		/// Finds the first card for which CardName or DefaultName followed by "." starts shortName.
		/// It removes that prefix and returns the matched name. With a card named "Axis",
		/// "Axis.Pos" becomes "Pos" and "Axis" is returned. If no card matches, shortName is
		/// unchanged and an empty string is returned, which callers treat as "ask every card".
		/// Cards are checked in LORREVEXForms order, CardName before DefaultName.
		/// </summary>
		private string GetCardName(ref string shortName)
		{
			string cardName = string.Empty;
			foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
				if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
				{
					Card card = (Card)lorrevexForm;
					if (card.CardParameter != null)
						if (shortName.StartsWith(card.CardParameter.CardName + "."))
						{
							cardName = card.CardParameter.CardName;
							shortName = shortName.Remove(0, cardName.Length + 1);
							break;
						}
						else if (shortName.StartsWith(card.CardParameter.DefaultName + "."))
						{
							cardName = card.CardParameter.DefaultName;
							shortName = shortName.Remove(0, cardName.Length + 1);
							break;
						}
				}
			return cardName;
		}

		/// <summary>
		/// If name ends with "." plus suffix, sets shortName to name without it and returns true.
		/// Example: name "Pos.Stored" with suffix "Stored" gives 10 - 6 - 1 = 3, so shortName is
		/// "Pos". Otherwise shortName is left as it was and false is returned. The result is built
		/// from name, not from the incoming shortName.
		/// </summary>
		private static bool GetStored(string name, ref string shortName, string suffix)
		{
			bool store;
			if (name.EndsWith("." + suffix))
			{
				shortName = name.Substring(0, name.Length - suffix.Length - 1);
				store = true;
			}
			else
				store = false;
			return store;
		}

		/// <summary>
		/// Reads a numeric array by name with the same resolution and tracing pattern as GetValue.
		/// </summary>
		public double[] GetStream(string name, bool disableTrace, string traceInfo)
		{
			try
			{
				double[] ret;
				string toolmonitorName;
				if (IsRemoteToolmonitor(ref name, out toolmonitorName))
					ret = GetStream(toolmonitorName, name);
				else
				{
					int counter = 0;
					int pos = -1;
					string shortName = name;
					bool store = GetStored(name, ref shortName, "Stored");
					int count = GetStream(shortName, out ret, true, store);
					if (count == 0)
					{
						string cardName = GetCardName(ref shortName);
						foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
						{
							if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
							{
								Card card = (Card)lorrevexForm;
								if (card.CardParameter != null)
									if (cardName == string.Empty || card.CardParameter.CardName == cardName || card.CardParameter.DefaultName == cardName)
									{
										int c = card.GetStream(shortName, out ret, true, store);
										if (c > 0)
										{
											pos = counter;
											count += c;
											if (count > 1)
												throw new Exception(string.Format("Name \"{0}\" duplicate defined", name));
										}
									}
							}
							counter++;
						}
					}
					if (count == 0)
						throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
					else if (pos == -1)
					{
						if (GetStream(shortName, out ret, false, store) != 1)
							throw new Exception(string.Format("Can't get stream \"{0}\"", name));
					}
					else
					{
						if (((Card)LORREVEXForms[pos]).GetStream(shortName, out ret, false, store) != 1)
							throw new Exception(string.Format("Can't get stream \"{0}\"", name));
					}
				}

				if (Logger.TraceVirtualInterface() && !disableTrace)
				{
					string streamValues = string.Empty;
					// As in SetStream, at most 100 elements are traced, with "..." for longer
					// arrays.
					for (int i = 0; i < Math.Min(100, ret.Length); i++)
						streamValues += ret[i] + "; ";
					if (ret.Length > 100) streamValues += "...";
					VirtualInterface.AddLogLine(new[] { name, streamValues }, Color.Blue, traceInfo);
				}

				return ret;
			}
			catch (Exception ex)
			{
				ex = Logger.RemoveTargetInvocationException(ex);
				if (Logger.TraceVirtualInterface() && !disableTrace)
				{
					VirtualInterface.AddLogLine(new[] { name }, Color.Blue, traceInfo);
					VirtualInterface.AddLogLine(new[] { ex.Message }, Color.Fuchsia, "Exception");
				}
				throw ex;
			}
		}

		#endregion

	}
}
