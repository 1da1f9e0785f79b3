namespace LORREVEX.Presets
{
  /// <summary>
  /// The contents of the Presets menu: options XML (USBHub8OptionsData) as the program saves it,
  /// trimmed to what differs from the defaults. Each has one hub, named USBHub1, and the window at
  /// 1024x700; the layouts (MainFormLayout.DockContent) are the dock panel's own XML.
  /// </summary>
  public static class Presets
  {
    const string Head = @"<?xml version=""1.0"" encoding=""utf-16""?>
<USBHub8OptionsData xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <MainFormLayout>
    <Location>
      <X>50</X>
      <Y>50</Y>
    </Location>
    <Size>
      <Width>1024</Width>
      <Height>700</Height>
    </Size>";

    /// <summary>
    /// The hubs: one (the default count), named USBHub1; all 30 line slots are kept, so the
    /// count can be raised in the options.
    /// </summary>
    const string Hubs = @"  <USBHub8GlobalOptions>
    <USBHub8LineOptions>
      <USBHub8LineOptions>
        <CardName>USBHub1</CardName>
      </USBHub8LineOptions>
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
      <USBHub8LineOptions />
    </USBHub8LineOptions>
  </USBHub8GlobalOptions>
</USBHub8OptionsData>";

    /// <summary>
    /// What both layouts share: the dock panel's header, and from its dock windows (the
    /// communication's below the documents) to the layout's end.
    /// </summary>
    const string DockPanelHead = @"
    <DockContent>&lt;!--DockPanel configuration file. Author: Weifen Luo, all rights reserved.--&gt;
&lt;!--!!! AUTOMATICALLY GENERATED FILE. DO NOT MODIFY !!!--&gt;
&lt;DockPanel FormatVersion=""1.0"" DockLeftPortion=""0.25"" DockRightPortion=""0.25"" DockTopPortion=""0.25"" DockBottomPortion=""0.25""&gt;";

    const string DockPanelTail = @"  &lt;/Panes&gt;
  &lt;DockWindows&gt;
    &lt;DockWindow ID=""0"" DockState=""Document"" ZOrderIndex=""1""&gt;
      &lt;NestedPanes Count=""1""&gt;
        &lt;Pane ID=""0"" RefID=""0"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" /&gt;
      &lt;/NestedPanes&gt;
    &lt;/DockWindow&gt;
    &lt;DockWindow ID=""1"" DockState=""DockLeft"" ZOrderIndex=""3""&gt;
      &lt;NestedPanes Count=""0"" /&gt;
    &lt;/DockWindow&gt;
    &lt;DockWindow ID=""2"" DockState=""DockRight"" ZOrderIndex=""4""&gt;
      &lt;NestedPanes Count=""0"" /&gt;
    &lt;/DockWindow&gt;
    &lt;DockWindow ID=""3"" DockState=""DockTop"" ZOrderIndex=""5""&gt;
      &lt;NestedPanes Count=""0"" /&gt;
    &lt;/DockWindow&gt;
    &lt;DockWindow ID=""4"" DockState=""DockBottom"" ZOrderIndex=""6""&gt;
      &lt;NestedPanes Count=""1""&gt;
        &lt;Pane ID=""0"" RefID=""1"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" /&gt;
      &lt;/NestedPanes&gt;
    &lt;/DockWindow&gt;
  &lt;/DockWindows&gt;
  &lt;FloatWindows Count=""0"" /&gt;
&lt;/DockPanel&gt;</DockContent>
  </MainFormLayout>
";

    /// <summary>
    /// The hub's usb status, multiplexer, current and temperature views as document tabs, its
    /// communication docked below.
    /// </summary>
    public const string Default = Head + DockPanelHead + @"
  &lt;Contents Count=""5""&gt;
    &lt;Content ID=""0"" PersistString=""USBHub1USBStatus"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
    &lt;Content ID=""1"" PersistString=""USBHub1Multiplexer"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
    &lt;Content ID=""2"" PersistString=""USBHub1Current"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
    &lt;Content ID=""3"" PersistString=""USBHub1Temperature"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
    &lt;Content ID=""4"" PersistString=""USBHub0"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
  &lt;/Contents&gt;
  &lt;Panes Count=""2""&gt;
    &lt;Pane ID=""0"" DockState=""Document"" ActiveContent=""0""&gt;
      &lt;Contents Count=""4""&gt;
        &lt;Content ID=""0"" RefID=""0"" /&gt;
        &lt;Content ID=""1"" RefID=""1"" /&gt;
        &lt;Content ID=""2"" RefID=""2"" /&gt;
        &lt;Content ID=""3"" RefID=""3"" /&gt;
      &lt;/Contents&gt;
    &lt;/Pane&gt;
    &lt;Pane ID=""1"" DockState=""DockBottom"" ActiveContent=""4""&gt;
      &lt;Contents Count=""1""&gt;
        &lt;Content ID=""0"" RefID=""4"" /&gt;
      &lt;/Contents&gt;
    &lt;/Pane&gt;
" + DockPanelTail + Hubs;

    /// <summary>
    /// The hub's config view as a document, its communication docked below.
    /// </summary>
    public const string Config = Head + DockPanelHead + @"
  &lt;Contents Count=""2""&gt;
    &lt;Content ID=""0"" PersistString=""USBHub1Config"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
    &lt;Content ID=""1"" PersistString=""USBHub0"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" /&gt;
  &lt;/Contents&gt;
  &lt;Panes Count=""2""&gt;
    &lt;Pane ID=""0"" DockState=""Document"" ActiveContent=""0""&gt;
      &lt;Contents Count=""1""&gt;
        &lt;Content ID=""0"" RefID=""0"" /&gt;
      &lt;/Contents&gt;
    &lt;/Pane&gt;
    &lt;Pane ID=""1"" DockState=""DockBottom"" ActiveContent=""1""&gt;
      &lt;Contents Count=""1""&gt;
        &lt;Content ID=""0"" RefID=""1"" /&gt;
      &lt;/Contents&gt;
    &lt;/Pane&gt;
" + DockPanelTail + Hubs;

    /// <summary>
    /// The hub with nothing docked.
    /// </summary>
    public const string Empty = Head + @"
  </MainFormLayout>
" + Hubs;
  }
}
