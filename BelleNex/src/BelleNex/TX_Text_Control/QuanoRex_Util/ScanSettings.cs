/*
 * Translates between the localized labels shown in the scan settings drop-downs and the pen
 * profile's modes for text separator, function button and character/font reading. Each setter
 * compares the incoming label with TextManager lookups and assigns a new mode object to
 * ProfileManager's active profile. Each getter takes the enum name of the mode in the profile
 * loaded when the object was built and maps it back to a label. Choosing barcode also creates a
 * PrisaRex scan-settings handle and enables barcode on it, and the reading-mode getter can call
 * its own setter.
 */
using System;
using System.Linq;
using QuanoRex.Util;
using PrisaRex;
using BelleNex.Properties;

namespace BelleNex.TX_Text_Control.QuanoRex_Util
{
    class ScanSettings
    {
        /// <summary>
        /// The setters accept only labels returned by GetText, so combo box items must come from
        /// the same keys in the same language. string.Equals here is ordinal and case-sensitive, so
        /// a label that differs only in case or whitespace matches nothing.
        /// </summary>
        QuanoRex.Util.TextManager txtMan = QuanoRex.Util.TextManager.GetInstance();
        /// <summary>
        /// Loaded once when ScanSettings is constructed. All three getters read from this object,
        /// while the setters write through ProfileManager.Instance().ActiveProfile on every call.
        /// </summary>
        QuanoRexProfileSettings settings = ProfileManager.Instance().LoadProfile("default");

        // sets the Text Separator recieved from the ComboBox drop-down list
        public void SetTextSeparator(string textSeparator)
        {
            // A null textSeparator throws NullReferenceException at this call. A non-null label
            // that matches no branch leaves the profile unchanged.
            if (textSeparator.Equals(txtMan.GetText("SCANSET_TEXTSTROKE_TAB")))
            {
                ProfileManager.Instance().ActiveProfile.TextSepMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.TAB);
            }
            else if (textSeparator.Equals(txtMan.GetText("SCANSET_TEXTSTROKE_ENTER")))
            {
                ProfileManager.Instance().ActiveProfile.TextSepMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.ENTER);
            }
            else if (textSeparator.Equals(txtMan.GetText("SCANSET_TEXTSTROKE_SPACE")))
            {
                ProfileManager.Instance().ActiveProfile.TextSepMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.SPACE);
            }
            else if (textSeparator.Equals(txtMan.GetText("SCANSET_TEXTSTROKE_NOTHING")))
            {
                ProfileManager.Instance().ActiveProfile.TextSepMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING);
            }
        }

        // finds and returns a string representing the current Text Separator
        public string GetActiveTextSeparator()
        {
            // ToString gives the enum member name: TextStrokeSeparator.SPACE yields "SPACE", which
            // the third branch below turns into the SCANSET_TEXTSTROKE_SPACE label.
            string activeTextSep = settings.TextSepMode.Mode.ToString();

            if (activeTextSep.Equals("TAB"))
            {
                activeTextSep = txtMan.GetText("SCANSET_TEXTSTROKE_TAB");
            }
            else if (activeTextSep.Equals("ENTER"))
            {
                activeTextSep = txtMan.GetText("SCANSET_TEXTSTROKE_ENTER");
            }
            else if (activeTextSep.Equals("SPACE"))
            {
                activeTextSep = txtMan.GetText("SCANSET_TEXTSTROKE_SPACE");
            }
            else if (activeTextSep.Equals("NOTHING"))
            {
                activeTextSep = txtMan.GetText("SCANSET_TEXTSTROKE_NOTHING");
            }

            // A mode name that matches no branch is returned as the raw enum name, which
            // SetTextSeparator would not recognize if it were passed back.
            return activeTextSep;
        }

        // sets the Function Button recieved from the ComboBox drop-down list
        public void SetFunctionButton(string functionButton)
        {
            // If two of these keys translated to the same label, the earlier branch would win and
            // the later behavior could never be selected.
            if (functionButton.Equals(txtMan.GetText("SCANSET_FNBTN_BACKSPACE")))
            {
                ProfileManager.Instance().ActiveProfile.ButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.BACKSPACE);
            }
            else if (functionButton.Equals(txtMan.GetText("SCANSET_FNBTN_ENTER")))
            {
                ProfileManager.Instance().ActiveProfile.ButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.ENTER);
            }
            else if (functionButton.Equals(txtMan.GetText("SCANSET_FNBTN_ESCAPE")))
            {
                // The ESCAPE label key maps to the ESC enum member; GetActiveFunctionButton
                // reverses this by matching "ESC", so the two names must stay paired.
                ProfileManager.Instance().ActiveProfile.ButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.ESC);
            }
            else if (functionButton.Equals(txtMan.GetText("SCANSET_FNBTN_NOTHING")))
            {
                ProfileManager.Instance().ActiveProfile.ButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.NOTHING);
            }
            else if (functionButton.Equals(txtMan.GetText("SCANSET_FNBTN_TAB")))
            {
                ProfileManager.Instance().ActiveProfile.ButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.TAB);
            }
            else if (functionButton.Equals(txtMan.GetText("SCANSET_FNBTN_PASTETEXT")))
            {
                // Only the behavior is set here; no paste text is passed to FunctionButtonMode by
                // this method.
                ProfileManager.Instance().ActiveProfile.ButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.STRING);
            }
        }

        // finds and returns a string for the current Function Button
        public string GetActiveFunctionButton()
        {
            // A STRING button mode comes back as the paste-text label that SetFunctionButton takes.
            string activeFuncButton = settings.ButtonMode.Mode.ToString();

            if (activeFuncButton.Equals("BACKSPACE"))
            {
                activeFuncButton = txtMan.GetText("SCANSET_FNBTN_BACKSPACE");
            }
            else if (activeFuncButton.Equals("ENTER"))
            {
                activeFuncButton = txtMan.GetText("SCANSET_FNBTN_ENTER");
            }
            else if (activeFuncButton.Equals("ESC"))
            {
                activeFuncButton = txtMan.GetText("SCANSET_FNBTN_ESCAPE");
            }
            else if (activeFuncButton.Equals("NOTHING"))
            {
                activeFuncButton = txtMan.GetText("SCANSET_FNBTN_NOTHING");
            }
            else if (activeFuncButton.Equals("TAB"))
            {
                activeFuncButton = txtMan.GetText("SCANSET_FNBTN_TAB");
            }
            else if (activeFuncButton.Equals("STRING"))
            {
                activeFuncButton = txtMan.GetText("SCANSET_FNBTN_PASTETEXT");
            }

            // As with the text separator, an unmatched mode name falls through unchanged.
            return activeFuncButton;
        }

        // sets the Characters and Font recieved from the ComboBox drop-down list
        public void SetCharAndFont(string charAndFont)
        {
            if (charAndFont.Equals(txtMan.GetText("SCANSET_TEXTANDDIGITS")))
            {
                ProfileManager.Instance().ActiveProfile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.TEXTANDDIGITS);
            }
            else if (charAndFont.Equals(txtMan.GetText("SCANSET_DIGITS")))
            {
                ProfileManager.Instance().ActiveProfile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.DIGITS);
            }
            else if (charAndFont.Equals(txtMan.GetText("SCANSET_OCRA")))
            {
                ProfileManager.Instance().ActiveProfile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.OCRA);
            }
            else if (charAndFont.Equals(txtMan.GetText("SCANSET_E13B")))
            {
                ProfileManager.Instance().ActiveProfile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.E13B);
            }
            else if (charAndFont.Equals(txtMan.GetText("SCANSET_CMC7")))
            {
                ProfileManager.Instance().ActiveProfile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.CMC7);
            }
            else if (charAndFont.Equals(txtMan.GetText("SCANSET_BARCODE")))
            {
                ProfileManager.Instance().ActiveProfile.PenReadMode = new ReadMode(ReadMode.QuanoRexReadingMode.BARCODE);
                // ptr starts at zero and is filled by CreateScanSettings through ref. The handle
                // lives only in this local and is not kept by the class after the method returns.
                IntPtr ptr = IntPtr.Zero;
                PrisaRexWrapper.CreateScanSettings(ref ptr);
                // Enables barcode on the handle just created, after the profile's read mode has
                // already been set to BARCODE.
                PrisaRexWrapper.EnableBarcode(ptr, true);
            }
        }

        // finds and returns a string for the current Characters and Font
        public string GetActiveCharAndFont()
        {
            string activeCharAndFont = settings.PenReadMode.Mode.ToString();

            // When the OcrBill setting is true it overrides the profile's mode for both display
            // and storage, whatever mode was read above.
            if (Settings.Default.OcrBill == true)
            {
                // The getter writes TEXTANDDIGITS to the active profile here, so merely reading
                // the current mode can change it.
                SetCharAndFont(txtMan.GetText("SCANSET_TEXTANDDIGITS"));
                // This is a fixed literal, not a TextManager label. SetCharAndFont matches no
                // branch for it unless some translated label equals this text, so feeding it back
                // leaves the profile unchanged.
                activeCharAndFont = "Ocr number";
            }
            else if (activeCharAndFont.Equals("TEXTANDDIGITS"))
            {
                activeCharAndFont = txtMan.GetText("SCANSET_TEXTANDDIGITS");
            }
            else if (activeCharAndFont.Equals("DIGITS"))
            {
                activeCharAndFont = txtMan.GetText("SCANSET_DIGITS");
            }
            else if (activeCharAndFont.Equals("OCRA"))
            {
                activeCharAndFont = txtMan.GetText("SCANSET_OCRA");
            }
            else if (activeCharAndFont.Equals("E13B"))
            {
                activeCharAndFont = txtMan.GetText("SCANSET_E13B");
            }
            else if (activeCharAndFont.Equals("CMC7"))
            {
                activeCharAndFont = txtMan.GetText("SCANSET_CMC7");
            }
            else if (activeCharAndFont.Equals("BARCODE"))
            {
                activeCharAndFont = txtMan.GetText("SCANSET_BARCODE");
            }

            // Without OcrBill, a mode name outside the six handled ones comes back as its raw enum
            // name.
            return activeCharAndFont;
        }
    }
}
