using System.Collections.Generic;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// A window that answers to virtual interface names (e.g. "USBPort2.USB.On"). Each Set/Get
	/// returns how many names it handled; with query set it only counts and changes or reads
	/// nothing. The base answers to no name; derived cards add theirs on top of the base count.
	/// </summary>
	public class Card : DockForm
	{
		readonly List<string> registeredNames = new List<string>();

		public Card()
		{
		}

		public Card(LORREVEX.Framework.Logger.Logger logger, Trace trace, string persist, string title)
			: base(logger, trace, persist, title)
		{
		}

		/// <summary>
		/// The card's names: the main form routes "CardName.X" or "DefaultName.X" to this card.
		/// </summary>
		public CardParameter CardParameter { get; protected set; }

		/// <summary>
		/// Splits name at its first dot: name keeps the part before it, the rest is returned
		/// ("USBPort2.USB.On" gives "USBPort2" and "USB.On"; without a dot the attribute is empty).
		/// </summary>
		public static string GetAttribute(ref string name)
		{
			string[] parts = name.Split(new[] { '.' }, 2);
			name = parts[0].Trim();
			return parts.Length > 1 ? parts[1].Trim() : string.Empty;
		}

		public virtual int SetValue(string name, string value, bool query, bool store)
		{
			return 0;
		}

		public virtual int SetEvent(string name, bool query, bool store)
		{
			return 0;
		}

		public virtual int SetStream(string name, double[] value, bool query, bool store)
		{
			return 0;
		}

		public virtual int SetStream(string name, string[] value, bool query, bool store)
		{
			return 0;
		}

		public virtual int GetValue(string name, out double value, bool query, bool stored)
		{
			value = 0;
			return 0;
		}

		public virtual int GetValue(string name, out string value, bool query, bool stored)
		{
			value = string.Empty;
			return 0;
		}

		public virtual int GetStream(string name, out double[] value, bool query, bool stored)
		{
			value = new double[0];
			return 0;
		}

		public virtual int GetStream(string name, out string[] value, bool query, bool stored)
		{
			value = new string[0];
			return 0;
		}

		/// <summary>
		/// Clears the registered names. Overrides call this first and then register their names.
		/// </summary>
		public virtual void RegisterVirtualInterface()
		{
			registeredNames.Clear();
		}

		protected void RegisterVirtualInterfaceName(string name)
		{
			registeredNames.Add(name);
		}

		/// <summary>
		/// Each registered name with the operations it answers to, found by asking every Set/Get
		/// with query set. Names that answer to none are left out.
		/// </summary>
		public List<ValidVirtualInterfaceName> GetValidVirtualInterfaceNames()
		{
			string cardName = CardParameter != null ? CardParameter.CardName : string.Empty;
			List<ValidVirtualInterfaceName> validNames = new List<ValidVirtualInterfaceName>();
			foreach (string name in registeredNames)
			{
				VirtualInterfaceType type = GetVirtualInterfaceType(name);
				if (type != VirtualInterfaceType.None)
				{
					validNames.Add(new ValidVirtualInterfaceName(cardName, name, type));
				}
			}
			return validNames;
		}

		VirtualInterfaceType GetVirtualInterfaceType(string name)
		{
			VirtualInterfaceType type = VirtualInterfaceType.None;
			if (SetEvent(name, true, true) > 0)
			{
				type |= VirtualInterfaceType.SetEvent;
			}
			if (SetValue(name, string.Empty, true, true) > 0)
			{
				type |= VirtualInterfaceType.SetValue;
			}
			if (SetStream(name, new double[0], true, true) > 0)
			{
				type |= VirtualInterfaceType.SetStream;
			}
			if (SetStream(name, new string[0], true, true) > 0)
			{
				type |= VirtualInterfaceType.SetStringStream;
			}
			double value;
			if (GetValue(name, out value, true, true) > 0)
			{
				type |= VirtualInterfaceType.GetValue;
			}
			string text;
			if (GetValue(name, out text, true, true) > 0)
			{
				type |= VirtualInterfaceType.GetString;
			}
			double[] values;
			if (GetStream(name, out values, true, true) > 0)
			{
				type |= VirtualInterfaceType.GetStream;
			}
			string[] texts;
			if (GetStream(name, out texts, true, true) > 0)
			{
				type |= VirtualInterfaceType.GetStringStream;
			}
			return type;
		}
	}
}
