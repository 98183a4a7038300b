/*
 * Runs a Windows Forms notification-area icon whose context menu is built from the ProfileManager
 * singleton and localized through TextManager. InitTrayIcon must run first, because it creates the
 * NotifyIcon that RecreateContextMenuStrip attaches its strip to on the first build. Each rebuild
 * reuses the fixed items created once, refreshes their texts, regenerates the text-to-cursor
 * submenus and the profile entries, and then replaces the strip's item list. Click handlers switch
 * the active profile or write the chosen text separator into the active profile. Closing handlers
 * keep menus open after an item is clicked.
 */
using QuanoRex.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Resources;
using WpfApplication = System.Windows.Application;

namespace BelleNex
{
    class TrayIcon
    {
        /// <summary>
        /// Created by InitTrayIcon and null until then; RecreateContextMenuStrip dereferences it
        /// when it first builds the strip.
        /// </summary>
        private NotifyIcon trayIcon = null;
        /// <summary>
        /// Built on the first RecreateContextMenuStrip call that sees an active profile; later
        /// calls reuse it and only swap its items.
        /// </summary>
        private ContextMenuStrip contextMenuStrip = null;
        private ToolStripMenuItem menuItemStatusBt = null;
        private ToolStripMenuItem menuItemStatusUsb = null;
        private ToolStripMenuItem menuItemStatusBattery = null;
        private ToolStripMenuItem menuItemOpen = null;
        private ToolStripMenuItem menuItemExit = null;
        private ToolStripMenuItem menuItemStatusHead = null;
        private ToolStripMenuItem menuItemProfileHead = null;
        private ToolStripMenuItem menuItemTextToCursor = null;
        private ToolStripMenuItem menuItemOptionsHead = null;
        private ToolStripMenuItem menuItemTts = null;
        private ToolStripMenuItem menuItemFncBtn = null;
        private ToolStripMenuItem menuItemTextSeparator = null;
        private ToolStripMenuItem menuItemShortLang = null;

        private ToolStripSeparator separator1 = null;
        private ToolStripSeparator separator2 = null;
        private ToolStripSeparator separator3 = null;
        private ToolStripSeparator separator4 = null;
        private ToolStripSeparator separator5 = null;
        private ToolStripSeparator separator6 = null;

        public void InitTrayIcon(String startupMsg)
        {
            trayIcon = new NotifyIcon();
            trayIcon.Icon = Properties.Resources.QuanoRexIconsConnected;
            trayIcon.Visible = true;
            // NotifyIcon.Text is the tooltip shown when hovering over the icon.
            trayIcon.Text = startupMsg;
            // If ProfileManager has no active profile yet, this build is skipped and the icon has
            // no context menu until RecreateContextMenuStrip is called again.
            RecreateContextMenuStrip(ProfileManager.Instance().GetProfiles());
        }

        public void RecreateContextMenuStrip(List<QuanoRexProfileSettings> availibleProfiles)
        {
            dbg_msg.trace("RecreateContextMenuStrip");
            // Without an active profile the whole method does nothing, so an existing strip keeps
            // its old items and texts.
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                TextManager txtMngr = TextManager.GetInstance();
                // The fixed items and separators are created only once; this branch also hooks the
                // strip to trayIcon, which must already exist.
                if (contextMenuStrip == null)
                {
                    contextMenuStrip = new ContextMenuStrip();
                    contextMenuStrip.SuspendLayout();
                    this.contextMenuStrip.Name = "notifyIconContextMenu";
                    this.contextMenuStrip.Closing += contextMenuStrip_Closing;
                    this.trayIcon.ContextMenuStrip = contextMenuStrip;

                    this.menuItemOpen = new ToolStripMenuItem();
                    this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
                    this.menuItemExit = new ToolStripMenuItem();
                    this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);

                    menuItemStatusHead = CreateMenuHeaderItem();
                    menuItemTextToCursor = CreateMenuHeaderItem();
                    // The text-to-cursor entry holds the settings submenus and, when clicked
                    // itself, switches to the default profile.
                    menuItemTextToCursor.Click += new EventHandler(defaultSettings_Click);
                    menuItemOptionsHead = CreateMenuHeaderItem();
                    menuItemStatusBt = CreateMenuPenStatusItem();
                    menuItemStatusUsb = CreateMenuPenStatusItem();
                    menuItemStatusBattery = CreateMenuPenStatusItem();
                    separator1 = CreateSeparator();
                    separator2 = CreateSeparator();
                    separator2 = CreateSeparator();
                    separator3 = CreateSeparator();
                    separator4 = CreateSeparator();
                    separator5 = CreateSeparator();
                    separator6 = CreateSeparator();
                }
                // Texts are reassigned on every rebuild, so a language change in TextManager shows
                // up after the next call.
                menuItemOpen.Text = txtMngr.GetText("TRAYMENU_OPEN");
                menuItemExit.Text = txtMngr.GetText("TRAYMENU_EXIT");
                menuItemStatusHead.Text = txtMngr.GetText("TRAYMENU_STATUS");
                menuItemStatusBt.Text = txtMngr.GetText("TRAYMENU_BT_STATUS");
                menuItemStatusUsb.Text = txtMngr.GetText("TRAYMENU_USB_STATUS");
                menuItemStatusBattery.Text = txtMngr.GetText("TRAYMENU_BAT_STATUS");
                menuItemTextToCursor.Text = txtMngr.GetText("TXT_TEXT_TO_CURSOR");
                menuItemOptionsHead.Text = txtMngr.GetText("TXT_OPTIONS_ONOFF");

                // The order is assembled fresh each time; with profiles default, A and B the strip
                // reads: open, separator, status heading, USB status, separator, text-to-cursor,
                // separator, A, B, separator, exit.
                List<ToolStripItem> menuItems = new List<ToolStripItem>();
                menuItems.Add(menuItemOpen);
                menuItems.Add(separator1);

                menuItems.Add(menuItemStatusHead);
                menuItems.Add(menuItemStatusUsb);

                menuItems.Add(separator3);
                AddTextToCursorItemAndSettings(menuItems);

                menuItems.Add(separator6);

                #region availiable profiles dropdown
                // Profile entries appear only when there is more than one profile, and the profile
                // named default is never listed; with default plus one other, a single entry is
                // shown.
                if (availibleProfiles != null && availibleProfiles.Count > 1)
                {
                    foreach (QuanoRexProfileSettings profile in availibleProfiles)
                    {
                        if (!"default".Equals(profile.Name))
                        {
                            // Name and Text both hold the profile name; menuItemProfile_Click
                            // reads Name for the default check and Text for the lookup, and
                            // menuItemSettings_Click reads Name through OwnerItem.
                            ToolStripMenuItem item = new ToolStripMenuItem(profile.Name);
                            item.Name = profile.Name;
                            item.Click += menuItemProfile_Click;

                            //create settings item
                            ToolStripMenuItem child = new ToolStripMenuItem(txtMngr.GetText("TARYMENU_SETTINGS"));
                            child.Click += menuItemSettings_Click;
                            item.DropDownItems.Add(child);

                            menuItems.Add(item);
                        }
                    }

                    menuItems.Add(separator5);
                }
                #endregion

                menuItems.Add(menuItemExit);

                // Clear followed by AddRange replaces every item, so the reused fields come back
                // in the new order instead of being appended after the old ones.
                contextMenuStrip.Items.Clear();
                contextMenuStrip.Items.AddRange(menuItems.ToArray());
                contextMenuStrip.ResumeLayout();
            }
        }

        private void contextMenuStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // A click on an item would normally close the strip; cancelling only for ItemClicked
            // keeps it open, while every other close reason still closes it.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;
        }

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("open main window:) kommer här");
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("Shutdown()");
            // Ends the WPF application; the NotifyIcon itself is disposed only through
            // UninitTrayIcon.
            WpfApplication.Current.Shutdown();
        }

        
        public void UninitTrayIcon()
        {
            if (trayIcon != null)
            {
                // Disposing removes the icon from the notification area; the field is not reset,
                // so later calls into this object would work on a disposed icon.
                trayIcon.Dispose();
            }
        }

        private ToolStripMenuItem CreateMenuHeaderItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            // A new Font is built from the item's current font with Regular style, so these rows
            // keep the default family and size.
            item.Font = new Font(item.Font, System.Drawing.FontStyle.Regular);
            return item;
        }

        private ToolStripMenuItem CreateMenuPenStatusItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            // Same colour string as CreateSeparator, so status rows and separators share one
            // foreground colour.
            item.ForeColor = System.Drawing.ColorTranslator.FromHtml("#FF003874");
            return item;
        }

        private ToolStripSeparator CreateSeparator()
        {
            ToolStripSeparator separator = new ToolStripSeparator();
            separator.ForeColor = System.Drawing.ColorTranslator.FromHtml("#FF003874");
            return separator;
        }

        void defaultSettings_Click(object sender, EventArgs e)
        {
            dbg_msg.trace("defaultSettings_Click");
            ToolStripMenuItem itemClicked = (ToolStripMenuItem)sender;

            // Throws NullReferenceException when no profile is active; SetActiveProfile is skipped
            // when default is already active.
            if (!ProfileManager.Instance().ActiveProfile.Name.Equals("default"))
                ProfileManager.Instance().SetActiveProfile("default");

            // The check mark is set directly here; AddTextToCursorItemAndSettings recomputes it
            // from the active profile on the next rebuild.
            itemClicked.Checked = true;
        }

        private void AddTextToCursorItemAndSettings(List<ToolStripItem> menuItems)
        {
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                // The submenus are usable and the item is checked only while the default profile
                // is active; with a null active profile both keep their previous state.
                menuItemTextToCursor.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");
                menuItemTextToCursor.Checked = ProfileManager.Instance().ActiveProfile.Name.Equals("default");
            }

            // The submenu is regenerated on every rebuild, replacing the previous child items.
            CreateTTCDropDownMenu(menuItemTextToCursor);
            menuItems.Add(menuItemTextToCursor);
        }

        private void CreateTTCDropDownMenu(ToolStripMenuItem parentItem)
        {
            // Clearing first keeps repeated rebuilds from stacking duplicate submenu entries.
            parentItem.DropDownItems.Clear();

            menuItemShortLang = new ToolStripMenuItem(TextManager.GetInstance().GetText("PROFILE_LANG_SETTINGS"));
            // Name is the localized text, so it changes with the UI language.
            menuItemShortLang.Name = TextManager.GetInstance().GetText("PROFILE_LANG_SETTINGS");
            menuItemShortLang.CheckOnClick = false;
            // Keeps this submenu open when one of its items is clicked, the same rule as the
            // top-level strip.
            menuItemShortLang.DropDown.Closing += DropDown_Closing;

            if (ProfileManager.Instance().ActiveProfile != null)
            {
                menuItemShortLang.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");
            }
            parentItem.DropDownItems.Add(menuItemShortLang);

            menuItemFncBtn = new ToolStripMenuItem(TextManager.GetInstance().GetText("SCANSET_FNBTN"));
            menuItemFncBtn.Name = TextManager.GetInstance().GetText("SCANSET_FNBTN");
            menuItemFncBtn.CheckOnClick = false;
            menuItemFncBtn.DropDown.Closing += DropDown_Closing;
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                menuItemFncBtn.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");
            }
            parentItem.DropDownItems.Add(menuItemFncBtn);

            menuItemTextSeparator = new ToolStripMenuItem(TextManager.GetInstance().GetText("SCANSET_TEXTSTROKESEP"));
            menuItemTextSeparator.Name = TextManager.GetInstance().GetText("SCANSET_TEXTSTROKESEP");
            menuItemTextSeparator.CheckOnClick = false;
            menuItemTextSeparator.DropDown.Closing += DropDown_Closing;

            // The separator choices are filled in before the enabled state is set, both read from
            // the same active profile.
            AddTextSeparatorDropDown(menuItemTextSeparator);
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                menuItemTextSeparator.DropDown.Enabled = ProfileManager.Instance().ActiveProfile.Name.Equals("default");
            }
            parentItem.DropDownItems.Add(menuItemTextSeparator);
        }

        /// <summary>
        /// All four separator choices are added; the one matching the active profile's current
        /// TextSepMode is checked.
        /// </summary>
        private void AddTextSeparatorDropDown(ToolStripMenuItem parentItem)
        {
            parentItem.DropDown.Items.Clear();
            // With no active profile the separator submenu is left empty.
            if (ProfileManager.Instance().ActiveProfile != null)
            {
                TextStrokeSeparatorMode mode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.TAB);

                #region tabulator
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_TAB"));
                    item.Name = TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_TAB");
                    mode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.TAB);
                    mode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.TAB;
                    // The Tag carries the mode that textSepItem_Click writes to the active profile
                    // when this entry is clicked.
                    item.Tag = mode;
                    item.Click += new EventHandler(textSepItem_Click);
                    item.CheckOnClick = true;
                    // CheckedChanged is attached before Checked is set, so the initial check also
                    // runs SingleItemChecked_CheckedChanged, which returns early while the item
                    // has no current parent strip.
                    item.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                    parentItem.DropDownItems.Add(item);
                    // Only the entry whose mode equals the profile's TextSepMode.Mode is checked;
                    // for example ENTER checks just the second entry, and a mode matching none of
                    // the four leaves all unchecked.
                    item.Checked = (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.TAB);
                }
                #endregion
                #region enter
                {
                    // The enter, space and nothing entries repeat the tab pattern, each with its
                    // own mode in the Tag and in the check condition.
                    ToolStripMenuItem item = new ToolStripMenuItem(TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_ENTER"));
                    item.Name = TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_ENTER");
                    mode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.ENTER);
                    mode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.ENTER;
                    item.Tag = mode;
                    item.Click += new EventHandler(textSepItem_Click);
                    item.CheckOnClick = true;
                    item.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                    parentItem.DropDownItems.Add(item);
                    item.Checked = (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.ENTER);
                }
                #endregion
                #region space
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_SPACE"));
                    item.Name = TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_SPACE");
                    mode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.SPACE);
                    mode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.SPACE;
                    item.Tag = mode;
                    item.Click += new EventHandler(textSepItem_Click);
                    item.CheckOnClick = true;
                    item.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                    parentItem.DropDownItems.Add(item);
                    item.Checked = (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.SPACE);
                }
                #endregion
                #region nothing
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_NOTHING"));
                    item.Name = TextManager.GetInstance().GetText("SCANSET_TEXTSTROKE_NOTHING");
                    mode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING);
                    mode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING;
                    item.Tag = mode;
                    item.Click += new EventHandler(textSepItem_Click);
                    item.CheckOnClick = true;
                    item.CheckedChanged += new EventHandler(SingleItemChecked_CheckedChanged);
                    parentItem.DropDownItems.Add(item);
                    item.Checked = (ProfileManager.Instance().ActiveProfile.TextSepMode.Mode == TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING);
                }
                #endregion
            }
        }

        /// <summary>
        /// Gives the separator entries radio-button behavior: when one becomes checked, every other
        /// menu item in the same strip is unchecked and has its image cleared.
        /// </summary>
        private void SingleItemChecked_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ToolStrip parentStrip = item.GetCurrentParent();
            // Unchecking returns at once; this also stops recursion, because unchecking the other
            // items below raises this handler again for each of them with Checked false.
            if (!item.Checked || parentStrip == null) return;
            foreach (Object o in parentStrip.Items)
            {
                try
                {
                    // Items that are not menu items, such as separators, fail the cast and are
                    // skipped by the empty catch.
                    ToolStripMenuItem menuItem = (ToolStripMenuItem)o;
                    if (menuItem.CheckState == CheckState.Checked && menuItem.Equals(item))
                    {
                        // The item that raised the event keeps its check; assigning true again
                        // leaves its state as it is.
                        menuItem.Checked = true;
                    }
                    else
                    {
                        menuItem.Image = null;
                        menuItem.Checked = false;
                    }
                }
                catch (InvalidCastException)
                {
                }
            }
        }

        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Same rule as contextMenuStrip_Closing, applied to the submenu drop-downs.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;

        }

     

        private void textSepItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem itemClicked = (ToolStripMenuItem)sender;
            if (ProfileManager.Instance().ActiveProfile != null)
                ProfileManager.Instance().ActiveProfile.TextSepMode = (TextStrokeSeparatorMode)itemClicked.Tag;
        }

        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem clickedItem = (ToolStripMenuItem)sender;
                // OwnerItem is the profile entry this settings child was added to, so its Name is
                // the profile name.
                String head = clickedItem.OwnerItem.Name;
            }
        }

        void menuItemProfile_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Default is matched by Name; other profiles are compared by Text, which holds the
            // same name given at construction.
            if ("default".Equals(item.Name))
            {
                ProfileManager.Instance().SetActiveProfile("default");
                return;
            }
            // Throws NullReferenceException if no profile is active; SetActiveProfile runs only
            // when the selection differs from the active profile.
            if (!ProfileManager.Instance().ActiveProfile.Name.Equals(item.Text))
                ProfileManager.Instance().SetActiveProfile(item.Text);
        }
    }
}
