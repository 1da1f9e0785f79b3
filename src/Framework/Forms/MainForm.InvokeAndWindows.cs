/*
 * Resolves named string streams across the main form and its cards, runs delegates on the UI
 * thread under an error policy, and moves the main window and its dock windows in and out of a
 * foreign parent window. GetStringStream first asks the form and then each Card in LORREVEXForms
 * whether they define a name, and only then fetches the values from the single owner. The
 * Safe*Invoke family routes every call through InvokeIfRequired and applies the InvokeLevel rules:
 * a pending LastError can block a call, and a failure is logged, rethrown or replaced by a typed
 * fallback. ShowToolmonitorEmbedded saves the window's border, taskbar, visibility and state on
 * the first embed, and its release branch restores them. TimerTick and CheckOptionsChanged compare
 * the current setup with a baseline to set optionsChanged and onlyLayoutChanged, which
 * PresetToolStripMenuItemClick uses to offer a save before another preset loads.
 */
namespace LORREVEX.Framework.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Reflection;
    using System.Windows.Forms;
    using LORREVEX.Framework.Controls;
    using LORREVEX.Framework.Interface;
    using LORREVEX.Framework.Logger;
    using LORREVEX.Framework.Options;
    using WeifenLuo.WinFormsUI.Docking;

    public partial class MainForm : LORREVEXForm
    {
        #region NEW $GreyBoxUPDATE

        /// <summary>
        /// Works in two passes: a query pass (query = true) counts how many owners define the name,
        /// and a fetch pass (query = false) reads the values from the one owner found. Names that
        /// refer to a remote toolmonitor skip both passes. Any failure is traced, when tracing is
        /// on, and rethrown.
        /// </summary>
        public string[] GetStringStream(string name, bool disableTrace, string traceInfo)
        {
            string toolmonitorName;
            string[] value;
            #region try
            try
            {
                // IsRemoteToolmonitor may rewrite name by reference. When it returns true, the
                // call goes to the two-string overload with the toolmonitor name and the rewritten
                // name.
                if (IsRemoteToolmonitor(ref name, out toolmonitorName))
                {
                    value = GetStringStream(toolmonitorName, name);
                }
                else
                {
                    #region GetStream
                    // counter follows the position in LORREVEXForms. pos = -1 is the marker for
                    // "this form owns the name"; otherwise it holds the index of the owning Card.
                    int counter = 0;
                    int pos = -1;
                    string shortName = name;
                    // GetStored may replace shortName with a different lookup key. From here on,
                    // shortName is used for every query while name is kept only for messages and the
                    // trace.
                    bool isDataStored = GetStored(name, ref shortName, "Stored");
                    // In the base class the GetStream overrides return 0, so the result here
                    // depends on a subclass override. The array written to value in this pass is
                    // replaced by the fetch pass.
                    int result = GetStream(shortName, out value, true, isDataStored);
                    // Cards are searched only when this form does not define the name itself. When
                    // the form returns 1, the card loop is skipped, pos stays -1, and the form
                    // is read directly.
                    if (result == 0)
                    {
                        // GetCardName may strip a card prefix from shortName by reference. An empty
                        // card name means no prefix was given, and every card is searched.
                        string cardName = GetCardName(ref shortName);

                        // result is 0 on entry, so the duplicate check below counts only cards.
                        // For example, if cards A and B both return 1, result reaches 2 at B and
                        // the exception is thrown before any later card is queried.
                        foreach (LORREVEXForm form in LORREVEXForms)
                        {
                            // LORREVEXForms can hold forms that are not cards, so the type test
                            // guards the cast. counter still counts those forms so that it stays
                            // a valid index into LORREVEXForms.
                            if (typeof (Card).IsAssignableFrom(form.GetType()))
                            {
                                Card card = (Card) form;
                                if (card.CardParameter != null)
                                {
                                    if (cardName == string.Empty || card.CardParameter.CardName == cardName ||
                                        card.CardParameter.DefaultName == cardName)
                                    {
                                        // The same shortName and isDataStored are passed as for
                                        // the form, so a card sees the same key after any prefix
                                        // was stripped.
                                        int res = card.GetStream(shortName, out value, true, isDataStored);
                                        if (res > 0)
                                        {
                                            // Only the latest matching card is recorded. A second
                                            // match throws at once, so pos can never point to one
                                            // of two owners.
                                            pos = counter;
                                            result += res;
                                            // A single card returning 2 also counts as a
                                            // duplicate, because result is the sum of every res
                                            // and not the number of cards.
                                            if (result > 1)
                                            {
                                                throw new Exception(string.Format(
                                                    "Name \"{0}\" duplicate defined", name));
                                            }
                                        }
                                    }
                                }
                            }
                            counter++;
                        }
                    }
                    // NameNotDefinedException is a separate type, so callers can tell an unknown
                    // name apart from the generic failures thrown below.
                    if (result == 0)
                    {
                        throw new NameNotDefinedException(string.Format("Name \"{0}\" not defined", name));
                    }

                    // pos still -1 means the form itself owns the name. Otherwise the cast is
                    // valid because the index was recorded only for a Card.
                    if (pos == -1)
                    {
                        // The fetch pass must return exactly 1. A 0, or a count above 1 that
                        // appears only now, is reported as "Can't get stream" and not as a
                        // duplicate or an unknown name.
                        if (GetStream(shortName, out value, false, isDataStored) != 1)
                        {
                            throw new Exception(string.Format("Can't get stream \"{0}\"", name));
                        }
                    }
                    else
                    {
                        if (((Card) LORREVEXForms[pos]).GetStream(shortName, out value, false, isDataStored) != 1)
                        {
                            throw new Exception(string.Format("Can't get stream \"{0}\"", name));
                        }
                    }

                    #endregion
                }
                // Tracing needs both the global switch and the caller's consent. disableTrace lets
                // a caller that polls often keep the trace quiet.
                if (Logger.TraceVirtualInterface() && !disableTrace)
                {
                    #region Trace
                    string streamValues = string.Empty;
                    // At most 100 values are written. For example, 250 values give the first 100,
                    // each followed by "; ", then "..."; an empty array gives an empty string.
                    for (int i = 0; i < Math.Min(100, value.Length); ++i)
                    {
                        streamValues += value[i] + "; ";
                    }
                    if (value.Length > 100)
                    {
                        streamValues += "...";
                    }
                    // The entry is the requested name, not shortName or the remote form, next to
                    // the joined values, under the caller's traceInfo.
                    VirtualInterface.AddLogLine(new[] {name, streamValues}, Color.Blue, traceInfo);
                    #endregion
                }
            }
            catch (Exception e)
            {
                // The exception goes through Logger.RemoveTargetInvocationException, and the
                // result is the one traced and rethrown, so callers get its message and not a
                // wrapper's.
                e = Logger.RemoveTargetInvocationException(e);
                if (Logger.TraceVirtualInterface() && !disableTrace)
                {
                    #region Trace
                    // On failure the name is logged without values, followed by a separate Fuchsia
                    // line with the message.
                    VirtualInterface.AddLogLine(new[] {name}, Color.Blue, traceInfo);
                    VirtualInterface.AddLogLine(new[] {e.Message}, Color.Fuchsia, "Exception");
                    #endregion
                }
                throw e;
            }
            #endregion
            return value;
        }

        /// <summary>
        /// Default hook for the double[] form: it defines nothing, returns an empty array and a
        /// count of 0. An override returns how many definitions it has of the name, and with query
        /// = false it returns 1 on a successful read.
        /// </summary>
        protected virtual int GetStream(string name, out double[] value, bool query, bool stored)
        {
            value = new double[0];
            return 0;
        }

        /// <summary>
        /// Hook that GetStringStream calls for this form and for each Card. The base defines no
        /// names: it returns an empty array and 0, so a lookup falls through to the cards.
        /// </summary>
        protected virtual int GetStream(string name, out string[] value, bool query, bool stored)
        {
            value = new string[0];
            return 0;
        }
        #endregion

        #region Presets

        /// <summary>
        /// Merges the other LORREVEXForms Main Menus with the own TestSystemToolmonitor menu
        /// </summary>
        protected void MergeMainMenus(MenuStrip menuStrip)
        {
            // The count is taken before the loop because each Insert moves the item out of
            // menuStrip; a ToolStripItem belongs to one strip at a time. Item 0 is therefore
            // always the next one to move.
            int menuCount = menuStrip.Items.Count;
            for (int i = 0; i < menuCount; ++i)
            {
                ToolStripItem menuStripItem = menuStrip.Items[0];
                // Moved items keep their order after the first three main-menu entries. For
                // example, two items land at positions 3 and 4.
                mainMenuStrip.Items.Insert(3 + i, menuStripItem);
            }
            // The source strip is empty by now, so it is hidden and leaves no blank bar behind.
            menuStrip.Visible = false;
        }
        #endregion

        #region Demo

        /// <summary>
        /// Returns the LastError property that the Safe*Invoke methods check before a call at level
        /// High.
        /// </summary>
        public string GetLastError()
        {
            return LastError;
        }

        public void ClearLastError()
        {
            // Clears the backing field together with the status bar. Once the bar is hidden,
            // AdjustDockPanelSize lays the dock panel out again in the space it frees.
            lastError = string.Empty;
            toolStripStatusLabel.Text = string.Empty;
            statusStrip.Visible = false;
            statusStrip.BackColor = SystemColors.Control;
            toolStripStatusLabel.BackColor = SystemColors.Control;
            AdjustDockPanelSize();
        }

        /// <summary>
        /// Resets the status bar only when no error is pending, so clearing a warning never removes
        /// an error message still shown there.
        /// </summary>
        public void ClearCriticalWarning()
        {
            if (lastError == string.Empty)
            {
                toolStripStatusLabel.Text = string.Empty;
                statusStrip.Visible = false;
                statusStrip.BackColor = SystemColors.Control;
                toolStripStatusLabel.BackColor = SystemColors.Control;
                AdjustDockPanelSize();
            }
        }

        #region avoid unload exceptions

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public void SafeVoidInvoke(Delegate method, object[] args)
        {
            // At level High a pending LastError stops the call before it runs. It is raised as a
            // new Exception carrying the same text, and nothing is logged.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            // Uses the form-wide SafeInvoke level, unlike the InvokeLevel overload, which uses the
            // level passed in.
            try
            {
                InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                // Levels below Critical log the failure, and levels below Medium also rethrow it.
                // So a level from Medium up to but not including Critical logs and swallows, and
                // Critical or above swallows silently.
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }
                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Off the UI thread, Control.Invoke runs the delegate on the form's thread, waits for it
        /// and returns its result. On the UI thread, DynamicInvoke runs it in place. Either way the
        /// caller gets the delegate's return value as object.
        /// </summary>
        private object InvokeIfRequired(Delegate method, object[] args)
        {
            if (InvokeRequired)
            {
                return Invoke(method, args);
            }
            else
                return method.DynamicInvoke(args);
        }
        /// <summary>
        /// Same as the overload above but for delegates without arguments. Every parameterless
        /// Safe*Invoke method and LogException go through it.
        /// </summary>
        private object InvokeIfRequired(Delegate method)
        {
            if (InvokeRequired)
            {
                return Invoke(method);
            } 
            else 
                return method.DynamicInvoke();
        }
        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public void SafeVoidInvoke(Delegate method)
        {
            // Keeps High as High; use the bool overload with true to skip the LastError check.
            SafeVoidInvoke(method, false);
        }
        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public void SafeVoidInvoke(Delegate method, bool invokeLevelHighAsMedium)
        {
            // Only High is lowered, to Medium, which skips the LastError gate while still logging
            // and swallowing failures. Every other level is used unchanged.
            InvokeLevel invokeLevel = SafeInvoke;
            if (invokeLevelHighAsMedium)
            {
                if (invokeLevel == InvokeLevel.High)
                {
                    invokeLevel = InvokeLevel.Medium;
                }
            }
            SafeVoidInvoke(method, invokeLevel);
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public void SafeVoidInvoke(Delegate method, InvokeLevel invokeLevel)
        {
            // Same policy as the args overload, but driven by the invokeLevel parameter, so one
            // call can differ from the form-wide SafeInvoke setting.
            if (invokeLevel == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                // For example, with a level from Medium up to but not including Critical, the
                // failure is logged and the method returns normally, since a void call has no
                // fallback value.
                if (invokeLevel < InvokeLevel.Critical)
                {
                    LogException(e);
                }
                if (invokeLevel < InvokeLevel.Medium)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Logging is sent through InvokeIfRequired, so Logger.Log always runs on the form's
        /// thread, even when the failure came from a worker thread.
        /// </summary>
        protected void LogException(Exception e)
        {
            // The exception is passed through Logger.RemoveTargetInvocationException, because
            // DynamicInvoke wraps a target's exception in TargetInvocationException. The log
            // source is the runtime type name of the form.
            InvokeIfRequired(new VoidDelegate(delegate { Logger.Log(GetType().ToString(), LogLevel.Error, Logger.RemoveTargetInvocationException(e)); }));
        }


        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public double SafeDoubleInvoke(Delegate method, object[] args)
        {
            // The unboxing cast is inside the try, so a delegate returning a non-double fails with
            // InvalidCastException under the same logging and rethrow policy as a failing
            // delegate.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (double) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                // When the failure is swallowed, this value takes the place of a result; callers
                // must test for it if they need to tell a failure from a real value.
                return -999999999.0;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public double SafeDoubleInvoke(Delegate method)
        {
            // Parameterless version of SafeDoubleInvoke, with the same LastError gate, error
            // policy and fallback.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (double) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return -999999999.0;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public int SafeIntInvoke(Delegate method)
        {
            // Uses the same level rules as the double variant. A swallowed failure returns
            // -999999999, and a non-int return value fails in the unboxing cast inside the try.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (int) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return -999999999;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public uint SafeUintInvoke(Delegate method, object[] args)
        {
            // A swallowed failure returns 0, which is also a valid uint result, so callers cannot
            // tell the two apart from the value alone.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (uint) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return 0;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public uint SafeUintInvoke(Delegate method)
        {
            // Parameterless version of SafeUintInvoke, with the same gate, level rules and
            // fallback of 0.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (uint) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return 0;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public bool SafeBoolInvoke(Delegate method, object[] args)
        {
            // A swallowed failure returns false, the same as a delegate that really returned
            // false.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (bool) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public bool SafeBoolInvoke(Delegate method)
        {
            // Parameterless version of SafeBoolInvoke; a swallowed failure returns false.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (bool) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public byte SafeByteInvoke(Delegate method, object[] args)
        {
            // A swallowed failure returns 0, and the cast requires the delegate to return a boxed
            // byte exactly; an int return fails the unboxing inside the try.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (byte) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return 0;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public byte SafeByteInvoke(Delegate method)
        {
            // Parameterless version of SafeByteInvoke, with the same exact-type cast and a
            // fallback of 0.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (byte) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return 0;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public string SafeStringInvoke(Delegate method, object[] args)
        {
            // A reference cast: a null result passes through as null, and a swallowed failure
            // returns string.Empty.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (string) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public string SafeStringInvoke(Delegate method)
        {
            // Parameterless version of SafeStringInvoke; a swallowed failure returns string.Empty.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (string) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public string[] SafeStringArrayInvoke(Delegate method, object[] args)
        {
            // A swallowed failure returns a new empty array, so callers can loop over the result
            // without a null check in that case.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (string[]) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new string[0];
            }
        }


        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public string[] SafeStringArrayInvoke(Delegate method)
        {
            // Parameterless version of SafeStringArrayInvoke; a swallowed failure gives an empty
            // array.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (string[]) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new string[0];
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public double[] SafeDoubleArrayInvoke(Delegate method, object[] args)
        {
            // A swallowed failure returns an empty double array. The cast is inside the try, so a
            // wrong return type follows the same policy.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (double[]) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new double[0];
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public double[] SafeDoubleArrayInvoke(Delegate method)
        {
            // Parameterless version of SafeDoubleArrayInvoke, with an empty array as fallback.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (double[]) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new double[0];
            }
        }
        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public double[][] SafeDoubleArrayOfArraysInvoke(Delegate method)
        {
            // This variant exists only without arguments. A swallowed failure returns an outer
            // array of length 0.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (double[][])InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new double[0][];
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public byte[] SafeByteArrayInvoke(Delegate method, object[] args)
        {
            // A swallowed failure returns an empty byte array under the same level rules as the
            // other variants.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (byte[]) InvokeIfRequired(method, args);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new byte[0];
            }
        }

        /// <summary>
        /// avoid unload exceptions
        /// </summary>
        public byte[] SafeByteArrayInvoke(Delegate method)
        {
            // Parameterless version of SafeByteArrayInvoke; a swallowed failure gives an empty
            // byte array.
            if (SafeInvoke == InvokeLevel.High)
            {
                if (LastError != string.Empty)
                {
                    throw new Exception(LastError);
                }
            }

            try
            {
                return (byte[]) InvokeIfRequired(method);
            }
            catch (Exception e)
            {
                if (SafeInvoke < InvokeLevel.Critical)
                {
                    LogException(e);
                }

                if (SafeInvoke < InvokeLevel.Medium)
                {
                    throw;
                }
                return new byte[0];
            }
        }

        #endregion

        #endregion

        #region EventHandler

        /// <summary>
        /// Switches the test mode to TestMode.None. A failure is written to the log only: the
        /// message at Error and the stack trace at Debug, with nothing shown to the user.
        /// </summary>
        private void LocalToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                SetTestMode(TestMode.None);
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        /// <summary>
        /// In standalone mode, closing the main form ends this thread's message loop. When the
        /// program runs as an embedded tool, the thread keeps running after the form closes.
        /// </summary>
        private void MainFormFormClosed(object sender, FormClosedEventArgs e)
        {
            if (!Program.IsEmbeddedTool)
            {
                Application.ExitThread();
            }
        }

        /// <summary>
        /// The status label is adjusted once the form is first shown; a failure is logged and does
        /// not stop the form from opening.
        /// </summary>
        private void MainFormShown(object sender, EventArgs e)
        {
            try
            {
                AdjustStatusLabel();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        /// <summary>
        /// The form is given the parent handle, has its border removed and is placed at the given
        /// bounds. Hiding does none of this in reverse, so the parent and border stay set for the
        /// next show.
        /// </summary>
        protected static void ShowEmbeddedForm(LORREVEXForm embeddedForm, IntPtr parent, int left, int top, int width, int height, bool show)
        {
            if (show)
            {
                embeddedForm.ParentWindow = parent;
                embeddedForm.FormBorderStyle = FormBorderStyle.None;
                embeddedForm.Location = new Point(left, top);
                embeddedForm.Size = new Size(width, height);
                embeddedForm.Show();
                
            }
            else
            {
                embeddedForm.Hide();
            }
        }

        /// <summary>
        /// The save prompt appears only in standalone mode. Yes saves the current preset, No
        /// discards the changes, and Cancel returns before the new preset is loaded.
        /// </summary>
        private void PresetToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                if (!Program.IsEmbeddedTool)
                {
                    // Refreshes optionsChanged and onlyLayoutChanged first, so the prompt reflects
                    // the setup as it is now and not as of the last timer tick.
                    CheckOptionsChanged();
                    if (optionsChanged)
                    {
                        // For example, when only the layout changed and currentPreset is "Lab",
                        // the text reads "The Layout was changed. Save changes to Lab?".
                        switch (
                            MessageBox.Show(
                                (onlyLayoutChanged ? "The Layout was" : "The Options were") + " changed. Save changes to " + currentPreset + "?",
                                "Options changed", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                        {
                            case DialogResult.Yes:
                                TrySaveCurrentPreset();
                                break;
                            case DialogResult.No:
                                break;
                            case DialogResult.Cancel:
                                return;
                        }
                    }
                }
                ToolStripMenuItem item = (ToolStripMenuItem) sender;
                // Only items with a string Tag hold a preset's content. Others, such as separators or
                // added entries, do nothing here.
                if (item.Tag != null)
                {
                    string content = (string) item.Tag;
                    // The preset's full text comes from the item's Tag and is passed with an empty
                    // second argument.
                    LoadPresetFromString(content, string.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// The first show saves the window's border, taskbar flag, visibility and window state,
        /// then hands the window to the host. Further show calls only change the parent,
        /// visibility, position and size. Hide restores the saved values, and it does nothing when
        /// the window is not embedded.
        /// </summary>
        public void ShowToolmonitorEmbedded(IntPtr parent, int left, int top, int width, int height, bool setSize, bool show)
        {
            if (show)
            {
                if (!IsEmbedded)
                {
                    // Called before the border and size change, so Options.MainFormLayout holds
                    // the standalone location and size that the release branch uses to place the
                    // window again.
                    FillLayoutOptions();
                    IsEmbedded = true;
                    // Each original value is read into its field before it is overwritten. Saving
                    // after the change would make release restore the embedded values.
                    formBorderStyle = FormBorderStyle;
                    FormBorderStyle = FormBorderStyle.None;
                    showInTaskBar = ShowInTaskbar;
                    ShowInTaskbar = false;
                    visible = Visible;
                    formWindowState = WindowState;
                    ParentWindow = parent;
                    // The window is shown before WindowState is set to Normal, so a window that
                    // was minimized or maximized appears at normal size inside the host.
                    Show();
                    WindowState = FormWindowState.Normal;
                    foreach (LORREVEXForm form in LORREVEXForms)
                    {
                        if (typeof(DockForm).IsAssignableFrom(form.GetType()))
                        {
                            DockForm dockForm = (DockForm)form;
                            // Floating dock windows are hidden; docked ones stay inside the panel.
                            // The close button is removed from every dock form while embedded.
                            if (dockForm.IsFloat)
                            {
                                dockForm.Hide();
                            }
                            dockForm.CloseButton = false;
                        }
                    }
                    // Location is changed only when it differs from the requested one; size is
                    // applied only when setSize is true, so the host can leave sizing to the
                    // window.
                    if (Location.X != left || Location.Y != top)
                    {
                        Location = new Point(left, top);
                    }
                    if (setSize)
                    {
                        if (Size.Width != width || Size.Height != height)
                        {
                            Size = new Size(width, height);
                        }
                    }
                    // false keeps ShowMainMenu in the options, so the menu returns on release
                    // only if it was shown, and the saved preset is not changed.
                    HideMainMenu(false);
                    // The context menu and end-user docking are switched off while embedded. The
                    // release branch turns them back on.
                    contextMenuStrip.Enabled = false;
                    ContextMenuStrip = null;
                    dockPanel.AllowEndUserDocking = false;
                    dockPanel.AllowEndUserNestedDocking = false;
                }
                else
                {
                    // An embedded window can be moved to a new host handle without leaving
                    // embedded mode.
                    if (ParentWindow != parent)
                    {
                        ParentWindow = parent;
                    }
                    if (!Visible)
                    {
                        Show();
                    }
                    if (Location.X != left || Location.Y != top)
                    {
                        Location = new Point(left, top);
                    }
                    if (setSize)
                    {
                        if (Size.Width != width || Size.Height != height)
                        {
                            Size = new Size(width, height);
                        }
                    }
                }
            }
            else
            {
                if (IsEmbedded)
                {
                    IsEmbedded = false;
                    // The window goes back to the desktop as its parent before it is hidden and
                    // its saved state restored.
                    ParentWindow = GetDesktopWindow();
                    Hide();
                    FormBorderStyle = formBorderStyle;
                    // Location and size come from the layout options filled before embedding, not
                    // from fields saved here.
                    Location = new Point(Options.MainFormLayout.Location.X, Options.MainFormLayout.Location.Y);
                    Size = new Size(Options.MainFormLayout.Size.Width, Options.MainFormLayout.Size.Height);
                    WindowState = formWindowState;
                    // The window is shown again only if it was visible when it was embedded.
                    if (visible)
                    {
                        Show();
                    }
                    ShowInTaskbar = showInTaskBar;
                    // The menu comes back only if the options still say it is shown; embedding
                    // called HideMainMenu(false), which left that option as it was.
                    if (Options.MainFormLayout.ShowMainMenu)
                    {
                        ShowMainMenu();
                    }
                    ContextMenuStrip = contextMenuStrip;
                    contextMenuStrip.Enabled = true;
                    dockPanel.AllowEndUserDocking = true;
                    dockPanel.AllowEndUserNestedDocking = true;
                    foreach (LORREVEXForm form in LORREVEXForms)
                    {
                        if (typeof(DockForm).IsAssignableFrom(form.GetType()))
                        {
                            DockForm dockForm = (DockForm)form;
                            // Close buttons return on every dock form. Floating forms hidden at
                            // embed time are not shown again here.
                            dockForm.CloseButton = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs nothing until the form is initialized. It raises the interval to at least 5000 ms
        /// and, in standalone mode, lengthens it with the size of the setup being compared.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                if (IsInitialized)
                {
                    if (timer.Interval < 5000)
                    {
                        // Stopping and starting the timer makes the new 5000 ms interval count
                        // from now.
                        timer.Stop();
                        timer.Interval = 5000;
                        timer.Start();
                    }
                    if (!Program.IsEmbeddedTool)
                    {
                        // The extra delay is the setup length divided by 250. For example, a
                        // 50,000-character setup gives 5000 + 200 = 5200 ms, and a return of 0
                        // gives exactly 5000 ms.
                        timer.Interval = 5000 + CheckOptionsChanged()/250;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        /// <summary>
        /// Compares the current setup with the baseline taken when the preset was loaded. Once a
        /// change that goes beyond the layout is found, later calls return 0 without checking. A
        /// layout-only change is still rechecked, so a later option change can clear
        /// onlyLayoutChanged. Returns the length of the compared text, or 0 when nothing was
        /// checked.
        /// </summary>
        private int CheckOptionsChanged()
        {
            if (!optionsChanged || onlyLayoutChanged)
            {
                // Nothing is compared while no preset is loaded.
                if (!(currentPreset == string.Empty))
                {
                    // The baseline is taken on the first check after it was cleared, both with and
                    // without the layout, so it matches the setup as it was right after loading.
                    if (lastLoadedOptions == string.Empty)
                    {
                        lastLoadedOptions = GetSetup();
                        lastLoadedOptionsWithoutLayout =GetSetupWithoutLayout();
                    }
                    string actualOptions = GetSetup();
                    // ActivePane and ActiveDocumentPane are removed from both sides, so a change
                    // of the focused pane alone never marks the setup as changed. The baseline is
                    // stored in its stripped form.
                    actualOptions = RemoveTag(actualOptions, "ActivePane=");
                    lastLoadedOptions = RemoveTag(lastLoadedOptions, "ActivePane=");
                    actualOptions = RemoveTag(actualOptions, "ActiveDocumentPane=");
                    lastLoadedOptions = RemoveTag(lastLoadedOptions, "ActiveDocumentPane=");
                    if (actualOptions != lastLoadedOptions)
                    {
                        optionsChanged = true;
                        // onlyLayoutChanged is true when the setup without layout still matches
                        // its baseline. UpdateTitle is then called to show the changed state.
                        onlyLayoutChanged = (GetSetupWithoutLayout() == lastLoadedOptionsWithoutLayout);
                        UpdateTitle(string.Empty);
                    }
                    return actualOptions.Length;
                }
            }
            return 0;
        }

        /// <summary>
        /// Removes every attribute of the form tag"value", including both quotes. For example, with
        /// tag ActivePane=, the text a ActivePane="3" b becomes a  b. The loop searches again from
        /// the start after each removal, so every occurrence goes.
        /// </summary>
        private static string RemoveTag(string actualOptions, string tag)
        {
            tag += "\"";
            bool searching = true;
            while (searching)
            {
                int start = actualOptions.IndexOf(tag);
                if (start >= 0)
                {
                    int end = actualOptions.IndexOf("\"", start + tag.Length);
                    if (end >= start + tag.Length)
                    {
                        actualOptions = actualOptions.Remove(start, (end - start) + 1);
                        continue;
                    }
                }
                else
                {
                    searching = false;
                }
            }
            return actualOptions;
        }

        public void AddOptionsMenu(ToolStripMenuItem toolStripMenuItem)
        {
            // Exactly three items means nothing was added yet. The first item is then renamed
            // "General" and a separator is inserted after it; this happens only once, because the
            // count is 5 afterwards.
            if (setupToolStripMenuItem.DropDownItems.Count == 3)
            {
                setupToolStripMenuItem.DropDownItems[0].Text = "General";
                setupToolStripMenuItem.DropDownItems.Insert(1, new ToolStripSeparator());
            }
            // Each item goes before the last two entries. For example, [General, -, B, C] becomes
            // [General, -, new, B, C], and the next item goes at index 3, after the previous one.
            setupToolStripMenuItem.DropDownItems.Insert(setupToolStripMenuItem.DropDownItems.Count - 2, toolStripMenuItem);
        }
        public void AddPresetsMenu(ToolStripMenuItem toolStripMenuItem)
        {
            // While the drop-down holds only the items for Program.Presets, a "-" entry is added
            // first, so added items follow the presets after it.
            if (presetsToolStripMenuItem.DropDownItems.Count == Program.Presets.Count)
            {
                presetsToolStripMenuItem.DropDownItems.Add("-");
            }
            presetsToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);
        }

        /// <summary>
        /// The import menu and toolStripMenuItem3 stay hidden until the first import item is added.
        /// </summary>
        public void AddImportMenu(ToolStripMenuItem toolStripMenuItem)
        {
            importToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);
            importToolStripMenuItem.Visible = true;
            toolStripMenuItem3.Visible = true;
        }
        /// <summary>
        /// The export menu and toolStripMenuItem3 are made visible with the first export item.
        /// </summary>
        public void AddExportMenu(ToolStripMenuItem toolStripMenuItem)
        {
            exportToolStripMenuItem.DropDownItems.Add(toolStripMenuItem);
            exportToolStripMenuItem.Visible = true;
            toolStripMenuItem3.Visible = true;
        }

        /// <summary>
        /// Passes the message object unchanged to the Trace control.
        /// </summary>
        protected void AddLogLine(object message)
        {
            Trace.AddLogLine(message);
        }

        /// <summary>
        /// Adds a time stamp and direction. For example, a sent "ABC" at 14:03:07.45 becomes
        /// "14:03:07.4 Write ABC" in green; received text is labelled Read and shown in blue.
        /// </summary>
        protected void AddLogLine(string message, bool send)
        {
            DateTime now = DateTime.Now;
            string time = now.ToString("HH:mm:ss.f");
            string direction = send ? "Write" : "Read";
            string logMessage = string.Format("{0} {1} {2}", time, direction, message);
            AddLogLine(new TraceBoxMessage(logMessage, send ? Color.Green : Color.Blue));
        }

        /// <summary>
        /// The message goes to the logger at Info and to the trace box. receive = true is passed on
        /// as send = false, so it shows as Read in blue.
        /// </summary>
        protected void Log(object instance, string message, bool receive)
        {
            Logger.Log(instance.ToString(), LogLevel.Info, message);
            AddLogLine(message, !receive);
        }

        #endregion

        #region General

        /// <summary>
        /// Saves the choice in the layout options so a saved preset keeps it, ticks the menu item
        /// and lays the dock panel out again for the menu's height.
        /// </summary>
        public void ShowMainMenu()
        {
            mainMenuStrip.Show();
            Options.MainFormLayout.ShowMainMenu = true;
            showMainMenuToolStripMenuItem.Checked = true;
            AdjustDockPanelSize();
        }

        /// <summary>
        /// The base panel is docked to fill the space the menu leaves. updateOptions = false hides
        /// the menu without changing the saved option, as embedding does.
        /// </summary>
        public void HideMainMenu(bool updateOptions)
        {
            mainMenuStrip.Hide();
            mainFormBasePanel.Dock = DockStyle.Fill;
            if (updateOptions)
            {
                Options.MainFormLayout.ShowMainMenu = false;
            }
            showMainMenuToolStripMenuItem.Checked = false;
            AdjustDockPanelSize();
        }

        #region GUI Interface

        /// <summary>
        /// Every dock form whose persist string or text equals title is handled, not only the
        /// first. Forms flagged ShowModalFromToolsMenu open as a modal dialog. The others follow
        /// mode: 0 shows the form in the dock panel, any docking state shows it in that state, and
        /// Hidden embeds it into the parent handle. Any other mode value does nothing.
        /// </summary>
        public void ShowWindow(string title, int mode, bool activate, int x, int y, int w, int h, bool setPos, bool setSize,
                               bool dockFull, IntPtr parent)
        {
            foreach (LORREVEXForm form in LORREVEXForms)
            {
                if (typeof(DockForm).IsAssignableFrom(form.GetType()))
                {
                    DockForm dockForm = (DockForm)form;
                    if (dockForm.GetPersistString() == title || form.Text == title)
                    {
                        if (dockForm.ShowModalFromToolsMenu)
                        {
                            // A modal form is first hidden, undocked and taken out of any host,
                            // with its border, location and size restored, and only then placed at
                            // the requested bounds.
                            dockForm.Hide();
                            dockForm.UnDock();
                            if (dockForm.IsEmbedded)
                            {
                                dockForm.ParentWindow = GetDesktopWindow();
                                dockForm.FormBorderStyle = dockForm.OldFormBorderStyle;
                                dockForm.Location = dockForm.OldLocation;
                                dockForm.Size = dockForm.OldSize;
                                dockForm.IsEmbedded = false;
                                dockForm.IsDockFull = false;
                            }
                            if (setPos)
                            {
                                Point location = new Point(x, y);
                                if (dockForm.Location != location)
                                {
                                    dockForm.Location = location;
                                }
                            }
                            if (setSize)
                            {
                                Size size = new Size(w, h);
                                if (dockForm.Size != size)
                                {
                                    dockForm.Size = size;
                                }
                            }
                            // ShowDialog blocks until the dialog closes, so any further matching
                            // forms in the loop wait until then.
                            dockForm.ShowDialog();
                        }
                        else
                        {
                            switch (mode)
                            {
                                case 0:
                                    // A form embedded earlier is returned to the desktop with its
                                    // saved border and bounds before it is docked again.
                                    if (dockForm.IsEmbedded)
                                    {
                                        dockForm.Hide();
                                        dockForm.ParentWindow = GetDesktopWindow();
                                        dockForm.FormBorderStyle = dockForm.OldFormBorderStyle;
                                        dockForm.Location = dockForm.OldLocation;
                                        dockForm.Size = dockForm.OldSize;
                                        dockForm.IsEmbedded = false;
                                        dockForm.IsDockFull = false;
                                    }
                                    dockForm.Show(dockPanel);
                                    if (setPos)
                                    {
                                        // Position and size apply to the window that holds the
                                        // pane, when there is one. A form docked in the main panel
                                        // without such a window ignores setPos and setSize.
                                        if (dockForm.Pane != null)
                                        {
                                            if (dockForm.Pane.ParentForm != null)
                                            {
                                                Point location = new Point(x, y);
                                                if (location != dockForm.Pane.ParentForm.Location)
                                                {
                                                    dockForm.Pane.ParentForm.Location = location;
                                                }
                                            }
                                        }
                                    }
                                    if (setSize)
                                    {
                                        if (dockForm.Pane != null)
                                        {
                                            if (dockForm.Pane.ParentForm != null)
                                            {
                                                Size size = new Size(w, h);
                                                if (size != dockForm.Pane.ParentForm.Size)
                                                {
                                                    dockForm.Pane.ParentForm.Size = size;
                                                }
                                            }
                                        }
                                    }
                                    if (activate)
                                    {
                                        dockForm.Activate();
                                    }
                                    break;
                                case (int)DockState.Float:
                                case (int)DockState.DockTopAutoHide:
                                case (int)DockState.DockLeftAutoHide:
                                case (int)DockState.DockBottomAutoHide:
                                case (int)DockState.DockRightAutoHide:
                                case (int)DockState.Document:
                                case (int)DockState.DockTop:
                                case (int)DockState.DockLeft:
                                case (int)DockState.DockBottom:
                                case (int)DockState.DockRight:
                                    if (dockForm.IsEmbedded)
                                    {
                                        dockForm.Hide();
                                        dockForm.ParentWindow = GetDesktopWindow();
                                        dockForm.FormBorderStyle = dockForm.OldFormBorderStyle;
                                        dockForm.Location = dockForm.OldLocation;
                                        dockForm.Size = dockForm.OldSize;
                                        dockForm.IsEmbedded = false;
                                        dockForm.IsDockFull = false;
                                    }
                                    // mode is cast directly to DockState here, so the value sent
                                    // by the caller must match that enum.
                                    dockForm.Show(dockPanel, (DockState)mode);
                                    if (setPos)
                                    {
                                        if (dockForm.Pane != null)
                                        {
                                            if (dockForm.Pane.ParentForm != null)
                                            {
                                                Point location = new Point(x, y);
                                                if (location != dockForm.Pane.ParentForm.Location)
                                                {
                                                    dockForm.Pane.ParentForm.Location = location;
                                                }
                                            }
                                        }
                                    }
                                    if (setSize)
                                    {
                                        if (dockForm.Pane != null)
                                        {
                                            if (dockForm.Pane.ParentForm != null)
                                            {
                                                Size size = new Size(w, h);
                                                if (size != dockForm.Pane.ParentForm.Size)
                                                {
                                                    dockForm.Pane.ParentForm.Size = size;
                                                }
                                            }
                                        }
                                    }
                                    if (activate)
                                    {
                                        dockForm.Activate();
                                    }
                                    break;
                                case (int)DockState.Hidden:
                                    // Border, location and size are saved only on the first embed.
                                    // A repeated embed keeps the standalone values saved then,
                                    // which later restores use.
                                    if (!dockForm.IsEmbedded)
                                    {
                                        dockForm.Hide();
                                        dockForm.UnDock();
                                        dockForm.OldFormBorderStyle = dockForm.FormBorderStyle;
                                        dockForm.OldLocation = dockForm.Location;
                                        dockForm.OldSize = dockForm.Size;
                                        dockForm.FormBorderStyle = FormBorderStyle.None;
                                        dockForm.IsEmbedded = true;
                                    }
                                    else
                                    {
                                        dockForm.Hide();
                                        dockForm.UnDock();
                                    }
                                    if (dockForm.ParentWindow != parent)
                                    {
                                        dockForm.ParentWindow = parent;
                                    }
                                    // dockFull forces the given position and size to be applied
                                    // even when setPos or setSize is false.
                                    dockForm.IsDockFull = dockFull;
                                    if (setPos || dockFull)
                                    {
                                        Point location = new Point(x, y);
                                        if (dockForm.Location != location)
                                        {
                                            dockForm.Location = location;
                                        }
                                    }
                                    if (setSize || dockFull)
                                    {
                                        Size size = new Size(w, h);
                                        if (dockForm.Size != size)
                                        {
                                            dockForm.Size = size;
                                        }
                                    }
                                    dockForm.Show();
                                    if (activate)
                                    {
                                        dockForm.Activate();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Control.Update on each matching dock form paints any pending invalid areas at once.
        /// </summary>
        public void UpdateWindow(string title)
        {
            foreach (LORREVEXForm form in LORREVEXForms)
            {
                if (typeof(DockForm).IsAssignableFrom(form.GetType()))
                {
                    if (((DockForm)form).GetPersistString() == title || form.Text == title)
                    {
                        form.Update();
                    }
                }
            }
        }

        public void HideWindow(string title)
        {
            // "*" hides every form in LORREVEXForms, dock form or not. Any other title hides only
            // dock forms whose persist string or text matches.
            if (title == "*")
            {
                foreach (LORREVEXForm form in LORREVEXForms)
                {
                    if (typeof (DockForm).IsAssignableFrom(form.GetType()))
                    {
                        ((DockForm) form).Hide();
                    }
                    else
                    {
                        form.Hide();
                    }
                }
            }
            else
            {
                foreach (LORREVEXForm form in LORREVEXForms)
                {
                    if (typeof (DockForm).IsAssignableFrom(form.GetType()))
                    {
                        if (((DockForm) form).GetPersistString() == title || form.Text == title)
                        {
                            ((DockForm) form).Hide();
                        }
                    }
                }
            }
        }

        #endregion

        private void ShowMainMenuToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Acts on the Checked state the item has when the click arrives.
                // HideMainMenu(true) saves the choice in the options, unlike the embedding path.
                if (showMainMenuToolStripMenuItem.Checked)
                {
                    ShowMainMenu();
                }
                else
                {
                    HideMainMenu(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the priority class of the whole process, so every thread in it is affected, not
        /// only the UI.
        /// </summary>
        public void SetPriorityViaInterface(System.Diagnostics.ProcessPriorityClass value)
        {
            System.Diagnostics.Process.GetCurrentProcess().PriorityClass = value;
        }


        private void HideToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                Hide();
                // Floating dock windows are hidden as well, since they are separate windows that
                // would otherwise stay on screen.
                HideAllFloatingWindows();
                // On Mono a change of ShowInTaskbar recreates the window, which leaves it on
                // screen and empties the dock panel; a hidden window is out of the task bar anyway.
                if (!Win32Helper.IsRunningOnMono)
                {
                    ShowInTaskbar = false;
                }
                // The tray icon takes the form's icon and shows a balloon with a 1000 ms timeout
                // as the way back to the window.
                notifyIcon.Icon = Icon;
                notifyIcon.Visible = true;
                notifyIcon.BalloonTipTitle = AssemblyTitle;
                notifyIcon.BalloonTipText = AssemblyTitle + " can be restored via task bar.";
                notifyIcon.ShowBalloonTip(1000);
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        private void NotifyIconClick(object sender, EventArgs e)
        {
            try
            {
                Show();
                // The taskbar flag is set from Program.ShowInTaskBar, not from its value before
                // the window was hidden. The tray icon is hidden again.
                ShowInTaskbar = Program.ShowInTaskBar;
                notifyIcon.Icon = Icon;
                notifyIcon.Visible = false;
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        #endregion
    }
}
