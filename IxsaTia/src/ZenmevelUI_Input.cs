/*
 * Wraps a TMP_InputField and connects it to an IZenmevelUI_Input_Controller. Initialize builds the
 * text wrapper and routes each typed character through the controller's ValidateInput and each
 * submit to OnEnterOrReturnPressed. On every update, input the wrapper reports from the Unity side
 * is passed to HandleChangeInValue; otherwise text written through SetText's buffer is copied into
 * the field once it differs from what was last shown. Text set from code therefore appears only on
 * the next update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace IxsaTia
{
    public class ZenmevelUI_Input : ZenmevelUI_Element
	{
		private static int CLASS_COUNT = 0;

        public TMP_InputField ReferenceInputField;
        private ZenmevelUIWrapperedTMProTextInput Text;

		private bool hasLoggedNull = false;

		public override bool Initialize( )
		{
			Type = ZenmevelUI_ElementType.InputField;
            // Elements built from custom UI keep their existing name and do not advance
            // CLASS_COUNT.
            if ( !IsFromCustomUIInsteadOfPrefab )
                ElementName = base.name = NonsimName + " " + ( ++CLASS_COUNT );

            // Fails without any log, unlike the wrapper check below.
            if ( ReferenceInputField == null )
                return false;

			Text = ZenmevelUIWrapperedTMProTextInput.Create(ReferenceInputField, this);
			if (Text == null)
			{
				hasLoggedNull = true;
				ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null Text! " + ElementName, Verbosity.DoNotShow);
				return false;
            }

            // Assignment replaces any validator already on the field; the character the controller
            // returns is what TMP inserts.
            ReferenceInputField.onValidateInput = ValidateInput;
            // Creates the submit event when absent so AddListener has something to attach to.
            if ( ReferenceInputField.onSubmit == null )
                ReferenceInputField.onSubmit = new TMPro.TMP_InputField.SubmitEvent();
            ReferenceInputField.onSubmit.AddListener( OnSubmit );
            return base.Initialize();
		}
		public override void SetupForPrefabOnly()
		{
            if ( ReferenceInputField == null )
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceInputField! " + NonsimName, Verbosity.DoNotShow );
                return;
            }
            // Clears the prefab's text so every clone starts empty.
            ReferenceInputField.text = string.Empty;
        }

        public override void OnUpdate_Subclass( float DeltaTime )
		{
			if ( !IsConsideredInitialized )
				return;

			if ( Controller == null )
			{
				if ( !hasLoggedNull )
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
				}
				return;
			}
			if (Text == null)
			{
				if (!hasLoggedNull)
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null Text!" + ElementName, Verbosity.DoNotShow);
				}
				return;
			}

			Controller.OnUpdate();
			Text.OnUpdate();

            //WARNING: this flipping between delegate callbacks and updates is a bit messy, and could possibly mean that one overwrites the other sometimes
            if ( Text.CheckForNewInputFromUnitySide() )
            {
                string text = Text.GetCurrentText();
                IZenmevelUI_Input_Controller controllerTyped = (IZenmevelUI_Input_Controller)Controller;
                controllerTyped.HandleChangeInValue( text );
            }
            else
            {
                string Current = Text.GetCurrentText();
                // Example: after SetText("abc"), Current is "abc" and LastShownText is "", so the
                // field is set to "abc" once and later updates skip the write.
                if ( LastShownText != Current )
                {
                    LastShownText = Current;
                    ReferenceInputField.text = Current;
                }
            }
        }
		
		/// <summary>
		/// Only checks state; no volatile data is pushed to this element.
		/// </summary>
		public override void OnUpdateVolatileDataFromMainThread()
		{
			if ( !IsConsideredInitialized )
				return;

			if ( Controller == null )
			{
				if ( !hasLoggedNull )
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
				}
				return;
			}
			if (Text == null)
			{
				if (!hasLoggedNull)
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null Text!" + ElementName, Verbosity.DoNotShow);
				}
				return;
			}
        }

        /// <summary>
        /// Called by TMP for each character; the controller is cast without a null check.
        /// </summary>
        protected char ValidateInput( string input, int charIndex, char addedChar )
        {
            IZenmevelUI_Input_Controller controllerTyped = (IZenmevelUI_Input_Controller)Controller;
            return controllerTyped.ValidateInput( input, charIndex, addedChar );
        }

        /// <summary>
        /// The submitted string is not forwarded; the controller only learns that Enter or Return
        /// was pressed.
        /// </summary>
        protected void OnSubmit(string Value)
        {
            IZenmevelUI_Input_Controller controllerTyped = (IZenmevelUI_Input_Controller)Controller;
            controllerTyped.OnEnterOrReturnPressed();
        }

        #region string API helpers

        //this is the currently shown string
        private string LastShownText = string.Empty;
        /// <summary>
        /// Reads the wrapper's text, not ReferenceInputField.text.
        /// </summary>
        public string GetText() { return Text.GetCurrentText(); }

        //to set the string, we just set the buffer
        public void SetText(string NewText)
        {
            // The start and finish calls bracket the write; the field itself picks up the text in
            // the next OnUpdate_Subclass.
            ZenmevelDoubleCharacterBuffer Buffer = Text.StartWritingToBuffer();
            Buffer.Add(NewText);
            Text.FinishWritingToBuffer();
        }

        #endregion
    }
}
