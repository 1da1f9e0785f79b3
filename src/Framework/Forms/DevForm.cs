/*
 * Two plain data holders with public fields. One pairs a card and a name with a
 * VirtualInterfaceType. The other records a registered name with its level and several flags.
 * Neither class checks its input, and every field stays writable after construction.
 */
using System.Windows.Forms;

using LORREVEX.Framework;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
  // *************************************************
  public class ValidVirtualInterfaceName
  {
    // ------------------------------------------
    public ValidVirtualInterfaceName(string card, string name, VirtualInterfaceType interfaceType)
    {
      Card = card;
      Name = name;
      InterfaceType = interfaceType;
    }
    // ------------------------------------------
    public VirtualInterfaceType InterfaceType;
    public string Name;
    public string Card;
  }

  // *************************************************
  public class VirtualInterfaceRegisteredName
  {
    // ------------------------------------------
    public VirtualInterfaceRegisteredName(string name, int level, bool canFollowed, bool extended, bool specialName)
    {
      Extended = extended;
      Level = level;
      Name = name;
      SpecialName = specialName;
      CanFollowed = canFollowed;
      // Used is not a constructor parameter, so every new instance starts with Used false.
      Used = false;
    }
    // ------------------------------------------
    public string Name;
    public int Level;
    public bool Extended;
    public bool SpecialName;
    public bool CanFollowed;
    public bool Used;
  }
}
