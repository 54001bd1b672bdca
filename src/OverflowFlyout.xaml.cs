/*
 * Shows a popup list of overflow search-vertical buttons for a parent search application object
 * and reports the user's choice back to it. The constructor looks up the parent by id, registers
 * this control as a scriptable remote object, builds the buttons from XML and sizes the window.
 * GetXml produces that XML from button ids, and ShowOverflow parses it, picking matching buttons
 * from Page.GetAllButtons in XML order. The flyoutDeactivated flag is shared state: ShowOverflow
 * only rebuilds while it is true and then clears it, and a non-shutdown ClosePopUp only acts while
 * it is false and then sets it. Clicks, Escape and window deactivation all end in ClosePopUp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Windows.Input;
using Microsoft.Msn.PlatformExtension;
using Microsoft.Msn.Toolbar.Common.ToolbarControls;
using System.Xml.Linq;
using System.Xml;

namespace Microsoft.Msn.Toolbar.Search
{
    public partial class OverflowFlyout : UserControl
    {
        private bool flyoutDeactivated = true;
        private ScriptObject parentSearchApp;
        private ManagedRemoteObject remoteObj;
        /// <summary>
        /// The button most recently put into the Highlighted state, so SetState can unhighlight it
        /// before another is highlighted and RefreshHighlightedState can apply it again.
        /// </summary>
        private Button lastHighlightedButton;

        public OverflowFlyout(string remoteObjId, string xml)
        {
            InitializeComponent();
            KeyDown += new KeyEventHandler(OverflowFlyout_KeyDown);

            WindowEvents.Instance.WindowDeactivated += new WindowEvents.WindowDeactivatedHandler(this.OnFlyoutWindowDeactivated);

            // Used later to send OnCloseMoreFlyout and OnVerticalClick back through
            // DispInvokeAsync.
            parentSearchApp = PlatformApplicationBase.NativeHost.ObjectDirectory.FindNode("SearchApp", remoteObjId);
            remoteObj = new ManagedRemoteObject();
            // The registration name carries remoteObjId, so each parent instance gets its own
            // flyout object.
            remoteObj.Register<OverflowFlyout>(this, "SearchAppOverflowFlyout", "SearchAppOverflowFlyout" + remoteObjId);

            // flyoutDeactivated starts true, so this builds the buttons and leaves the flag false.
            // The three-argument ShowOverflow then returns early until a non-shutdown ClosePopUp
            // sets the flag back to true.
            ShowOverflow(xml);

            // Resize the flyout to the desired size.
            ResizeFlyout();

            // Refresh the highlighted state when the flyout is loaded.
            this.Loaded += OnLoaded;
        }

        public UIElement RootVisual
        {
            get
            {
                return this.PART_buttonStack;
            }
        }

        /// <summary>
        /// Builds markup with one button element per id and a highlight attribute on the matching
        /// one, e.g. ids Images and Video with Video highlighted gives a buttons element holding
        /// Images, then Video with highlight="true".
        /// </summary>
        public static string GetXml(List<string> buttons, string buttonToHighlight)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriter xw = XmlWriter.Create(sb);
            if (xw != null)
            {
                xw.WriteStartElement("buttons");
                foreach (string button in buttons)
                {
                    xw.WriteStartElement("button");
                    if (button == buttonToHighlight)
                    {
                        xw.WriteAttributeString("highlight", "true");
                    }
                    // Parsing undoes only the writer's own XML escaping, so ShowOverflow compares
                    // the HtmlEncoded text against button ids.
                    xw.WriteValue(HttpUtility.HtmlEncode(button));
                    xw.WriteEndElement();
                }

                xw.WriteEndElement();
                xw.Flush();
                xw.Close();
            }

            return sb.ToString();
        }

        //
        // Summary:
        //      Handling the click flyout close event.
        // Parameters:
        //      clickedOnButton - If the overflow flyout closed because of a click on the submit button.
        //      shutdown        - If the overflow flyout is being closed because of a shutdown call.
        //
        [ScriptableMember]
        public void ClosePopUp(bool clickedOnButton, bool shutdown)
        {
            // Shutdown removes both handlers. A new delegate with the same target and method
            // removes the earlier subscription, because delegates compare equal by target and
            // method.
            if (shutdown == true)
            {
                this.Loaded -= OnLoaded;
                WindowEvents.Instance.WindowDeactivated -= new WindowEvents.WindowDeactivatedHandler(this.OnFlyoutWindowDeactivated);
                // The null check makes a second shutdown call skip disposal and Close.
                if (remoteObj != null)
                {
                    parentSearchApp = null;
                    remoteObj.Dispose();
                    remoteObj = null;
                    Flyout.Close();
                }
            }
            else if (flyoutDeactivated == false)
            {
                // Reached only while the flyout is shown. It notifies the parent, resets the flag
                // and hides the window so the next ShowOverflow can reuse it.
                EtwTrace flyoutTrace = Tracing.Instance.BeginTrace("TracePerformance", "OverflowFlyout.xaml.cs", "Close OverflowFlyout");
                parentSearchApp.Invoke("DispInvokeAsync", "OnCloseMoreFlyout", new object[] { clickedOnButton });
                flyoutDeactivated = true;
                Flyout.Hide();
                Tracing.EndTrace(flyoutTrace);
            }
        }

        public void ShowOverflow(string xml)
        {
            if (this.flyoutDeactivated == false)
            {
                Tracing.Instance.LogTrace("TraceInfo", "overflowflyout.xaml.cs", "not opening search overflow flyout since it is not deactivated");
                return;
            }
            // Every wrapper whose Id equals an element's text is added, so the displayed order
            // follows the XML and not the wrapper list.
            List<LiveSearchVerticalButton> listButtonWrapper = Page.GetAllButtons(OverflowButtonClick);
            XDocument doc = XDocument.Parse(xml);
            // Cleared first so repeated calls don't stack buttons from an earlier list.
            this.PART_buttonStack.Children.Clear();
            foreach (XElement button in doc.Element("buttons").Elements("button"))
            {
                for (int i = 0; i < listButtonWrapper.Count; i++)
                {
                    if (button.Value == listButtonWrapper[i].Id)
                    {
                        this.PART_buttonStack.Children.Add(listButtonWrapper[i]);
                        // Only the attribute's presence counts, not its value.
                        if (button.Attribute("highlight") != null)
                        {
                            SetState(listButtonWrapper[i].button, "Highlighted");
                        }
                        else
                        {
                            SetState(listButtonWrapper[i].button, "Unhighlighted");
                        }
                    }
                }
            }

            // With no matching ids the stack collapses instead of showing an empty panel.
            this.PART_buttonStack.Visibility = ((this.PART_buttonStack.Children.Count == 0) ? Visibility.Collapsed : Visibility.Visible);
            // Ready to open up the flyout.
            flyoutDeactivated = false;
        }

        [ScriptableMember]
        public void ShowOverflow(string xml, int x, int y)
        {
            if (this.flyoutDeactivated == false)
            {
                Tracing.Instance.LogTrace("TraceInfo", "overflowflyout.xaml.cs", "not opening search overflow flyout since it is not deactivated");
                return;
            }
            
            // The inner overload repeats the flag check, which passes because the check above
            // already returned when the flag was false.
            ShowOverflow(xml);

            // This also runs ResizeFlyout, whose Measure call updates DesiredSize before it is
            // read below.
            RefreshHighlightedState();

            // Based on the number of buttons we will need to place the overflow flyout appropriately.
            Flyout.MoveWindow(x, y, (int)this.PART_buttonStack.DesiredSize.Width + 6, (int)this.PART_buttonStack.DesiredSize.Height + 6);
            Flyout.Show();
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            RefreshHighlightedState();
        }

        private void OverflowFlyout_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Closing by Escape reports clickedOnButton as false.
                ClosePopUp(false, false);
            }
        }

        /* Passes the value of the tag of the button clicked to the search app and closes the overflow window */
        private void OverflowButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the id the parent receives.
            if (e.OriginalSource as Button != null)
            {
                Button button = (Button)e.OriginalSource;
                String buttonId = button.Tag as string;
                // Since this needs to get last query, just call the asynchronous entry point.
                parentSearchApp.Invoke("DispInvokeAsync", "OnVerticalClick", new object[] { buttonId });
                // Reports the close as caused by a button click.
                ClosePopUp(true, false);
            }
        }

        private void OnFlyoutWindowDeactivated(Object src, EventArgs e)
        {
            // Close up the popup.
            this.ClosePopUp(false, false);
        }

        private void SetState(Control button, string stateName)
        {
            if (string.IsNullOrEmpty(stateName) || button == null)
            {
                return;
            }
            // At most one button stays highlighted, because the previous one is reset before
            // another is highlighted.
            if ((lastHighlightedButton != null) && (stateName == "Highlighted"))
            {
                VisualStateManager.GoToState(lastHighlightedButton, "Unhighlighted", true);
            }
            VisualStateManager.GoToState(button, stateName, true);
            if (stateName == "Highlighted")
            {
                // If the control is not a Button, the cast gives null and nothing is remembered.
                this.lastHighlightedButton = button as Button;
            }
        }

        private void RefreshHighlightedState()
        {
            // The field is cleared first so SetState doesn't unhighlight this same button just
            // before highlighting it; if there was none, SetState returns at once.
            Button highlightedButton = this.lastHighlightedButton;
            this.lastHighlightedButton = null;
            SetState(highlightedButton, "Highlighted");

            // We're re-applying the highlighted state here because the Loaded event gets
            // fired when we open the flyout by clicking on hte overflow button.
            // Either way we may need to resize the flyout.
            ResizeFlyout();
        }

        private void ResizeFlyout()
        {
            // Measuring within 105 by 290 caps DesiredSize. The same value plus 6 sets the window
            // size here and in ShowOverflow.
            this.PART_buttonStack.Measure(new Size(105, 290));
            Flyout.Resize((int)this.PART_buttonStack.DesiredSize.Width + 6, (int)this.PART_buttonStack.DesiredSize.Height + 6);

            // Focusing the first button lets key presses reach the KeyDown handler that closes on
            // Escape.
            if (this.PART_buttonStack.Children.Count > 0)
            {
                ((LiveSearchVerticalButton)this.PART_buttonStack.Children[0]).button.Focus();
            }
        }
    }
}
