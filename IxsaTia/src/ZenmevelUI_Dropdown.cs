/*
 * Keeps a TextMeshPro dropdown widget in step with an internal list of option objects, treating
 * that list and its stored selected index as the source of truth. Callers fill the list with
 * AddItem or ClearItems and choose an entry with SetSelectedIndex or SetSelectedItem. Each update
 * pass compares the widget's options with the list by display name and rebuilds them on any
 * mismatch. It then either accepts an index the user clicked or writes the internal index back
 * onto the widget, and forwards selection changes and mouseovers to the controller as a dropdown
 * controller. The caption is built separately from the controller's prefix plus the selected
 * option's name, and clicks play a sound chosen by flags in the click result.
 */
using IxsaTia;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxsaTia
{
    public class ZenmevelUI_Dropdown : ZenmevelUI_Element
    {
        public TMP_ZenmevelDropdown ReferenceDropdown;
        public TextMeshProUGUI ReferenceTextOfDropdown;
        /// <summary>
        /// Not serialized, so these defaults apply on every instance unless
        /// ReadSubclassFieldsFromDirective replaces them with a non-empty name.
        /// </summary>
        [System.NonSerialized] public string ClickSoundEffect = "ButtonNormal";
        [System.NonSerialized] public string ClickDeniedSoundEffect = "ButtonDenied";

        private ZenmevelUIWrapperedTMProText Text;
        /// <summary>
        /// The authoritative option list; the widget's options are rebuilt from it whenever names
        /// or count differ.
        /// </summary>
        private readonly List<IZenmevelUI_Dropdown_Option> Items = new List<IZenmevelUI_Dropdown_Option>();
        public IZenmevelUI_Dropdown_Option CurrentlySelectedOption;
        /// <summary>
        /// Index last accepted internally, returned by GetSelectedIndex; it starts at 0 by default
        /// even before any item exists.
        /// </summary>
        private int LastInternalSelectedIndex;
        /// <summary>
        /// Index last written to the widget's value, used to skip redundant writes; starting at -1
        /// means the first valid in-range selection always writes the widget.
        /// </summary>
        private int LastUnityObjectSelectedIndex = -1;
        /// <summary>
        /// Once set, the null-controller and null-text checks in the update paths stop logging, so
        /// a broken element logs at most once.
        /// </summary>
        private bool hasLoggedNull = false;
        public MouseHandlingDelegate onClick;
        /// <summary>
        /// Shared by all instances, so each initialized dropdown gets a distinct numbered name.
        /// </summary>
        private static int CLASS_COUNT = 0;

        public override bool Initialize()
        {
            Type = ZenmevelUI_ElementType.Dropdown;
            // The prefix increment runs before concatenation, so the first dropdown is named
            // NonsimName + " 1", and the counter advances even when initialization fails below.
            ElementName = name = NonsimName + " " + ++CLASS_COUNT;

            if (ReferenceDropdown == null)
                return false;

            // A null wrapper aborts initialization without calling base.Initialize.
            Text = ZenmevelUIWrapperedTMProText.Create(ReferenceTextOfDropdown, this);
            if (Text == null)
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null Text! " + ElementName, Verbosity.DoNotShow);
                return false;
            }

            onClick = OnClick;
            return base.Initialize();
        }

        public int GetItemCount()
        {
            return Items.Count;
        }

        /// <summary>
        /// /DO NOT use to alter the items, except to read values from them when you only expect them to be used from the main thread!
        /// </summary>
        public List<IZenmevelUI_Dropdown_Option> GetItems_DoNotAlterDirectly()
        {
            return Items;
        }

        public void ClearItems()
        {
            Items.Clear();
        }

        public void ClearItems(int ResetSelectedIndexTo)
        {
            Items.Clear();
            SetSelectedIndex(ResetSelectedIndexTo, DropdownSetType.FromClear);
        }

        /// <summary>
        /// Do not call on a non-main thread
        /// </summary>
        public void AddItem(IZenmevelUI_Dropdown_Option Item, bool SelectThisAsWeAddIt)
        {
            // The widget only shows the new item after the next update rebuilds its options. For
            // example, adding a third item gives index 2 while the widget still has 2 options, so
            // its value is not written yet; the rebuild's reselection writes it.
            Items.Add(Item);

            if (SelectThisAsWeAddIt)
                SetSelectedIndex(Items.Count - 1, DropdownSetType.FromSelectAsAdded);
        }

        public int IndexOfItem(IZenmevelUI_Dropdown_Option Item)
        {
            return Items.IndexOf(Item);
        }

        public override void SetupForPrefabOnly()
        {
            // The caption text is cleared only when both widget references are present; a missing
            // one is logged instead.
            if (!IsConsideredInitialized)
                return;

            if (ReferenceDropdown == null)
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null ReferenceDropdown! " + NonsimName, Verbosity.DoNotShow);
            }
            else if (ReferenceTextOfDropdown == null)
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null ReferenceTextOfDropdown! " + NonsimName, Verbosity.DoNotShow);
            }
            else
                ReferenceTextOfDropdown.text = string.Empty;
        }

        public override void OnUpdate_Subclass(float DeltaTime)
        {
            if (!IsConsideredInitialized)
                return;

            if (Controller == null)
            {
                if (!hasLoggedNull)
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null controller! " + ElementName, Verbosity.DoNotShow);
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

            // Captured before any rebuild so the selection can be restored by the item it wraps
            // rather than by position.
            IZenmevelUI_Dropdown_Option OldItem = CurrentlySelectedOption;

            //copy the items to the dropdown object, but only if it really is different
            bool DiscrepancyDetected = false;
            List<TMP_ZenmevelDropdown.OptionData> UIOptions = ReferenceDropdown.options;
            // Options are compared by count, then by name at each position; sprites are not
            // compared, so a sprite-only change does not trigger a rebuild.
            if (UIOptions.Count != Items.Count)
            {
                DiscrepancyDetected = true;
            }
            else
            {
                for (int i = 0; i < UIOptions.Count; i++)
                {
                    TMP_ZenmevelDropdown.OptionData UIOption = UIOptions[i];
                    IZenmevelUI_Dropdown_Option Item = Items[i];
                    if (ZenmevelStrings.Equals(UIOption.text, Item.GetOptionNameFromVolatile()))
                        continue; //match
                    DiscrepancyDetected = true;
                    break;
                }
            }
            if (DiscrepancyDetected)
            {
                // Replaces every widget option with a fresh one built from the list's current
                // names and sprites.
                ReferenceDropdown.ClearOptions();
                List<TMP_ZenmevelDropdown.OptionData> DropdownStrings = new List<TMP_ZenmevelDropdown.OptionData>();
                for (int i = 0; i < Items.Count; i++)
                {
                    IZenmevelUI_Dropdown_Option Item = Items[i];
                    TMP_ZenmevelDropdown.OptionData NewOption = new TMP_ZenmevelDropdown.OptionData(Item.GetOptionNameFromVolatile(), Item.GetOptionSprite());
                    DropdownStrings.Add(NewOption);
                }
                ReferenceDropdown.AddOptions(DropdownStrings);
                // With no prior selection the stored index is reapplied; otherwise the same
                // underlying item is found again, so reordering keeps it selected.
                if (OldItem == null)
                    SetSelectedIndex(LastInternalSelectedIndex, DropdownSetType.FromMismatch);
                else
                    SetSelectedItem(OldItem.GetItem(), DropdownSetType.FromMismatch);
            }
            else
            {
                //no mismatches, so we can just directly set things
                if (LastInternalSelectedIndex != ReferenceDropdown.value)
                {
                    //did the user just set it?
                    if (ReferenceDropdown.WasLastValueSetFromUserClick)
                    {
                        // The flag is cleared so a later non-user change is not taken for a click;
                        // the clicked index then goes through SetSelectedIndex, which notifies the
                        // controller.
                        ReferenceDropdown.WasLastValueSetFromUserClick = false;
                        //behaves just like an on value changed
                        SetSelectedIndex(ReferenceDropdown.value, DropdownSetType.ProbablyFromClick);
                    }
                    else
                    {
                        //was this externally overridden or something?  This conditional is to make sure it is a valid index
                        if (LastInternalSelectedIndex < ReferenceDropdown.options.Count &&
                            LastInternalSelectedIndex >= 0)
                        {
                            // The widget changed without a click, so the internal index wins and
                            // is written back, but only when the widget actually has that index.
                            ReferenceDropdown.value = LastInternalSelectedIndex;
                            LastUnityObjectSelectedIndex = LastInternalSelectedIndex;
                        }
                    }
                }
            }

            //check all the options to see if we are over one
            for ( int i = 0; i < UIOptions.Count; i++ )
            {
                TMP_ZenmevelDropdown.OptionData Option = UIOptions[i];
                if (Option.LastHadMouseWithin)
                {
                    // Records this update cycle as one in which the mouse was over a scrollable
                    // area.
                    ZenmevelUI.CycleOfLastMouseOverAnyScrollableArea = ZenmevelUI.UpdateCycle;
                    // The controller is assumed to implement IZenmevelUI_Dropdown_Controller; a
                    // different controller type throws an invalid cast here.
                    IZenmevelUI_Dropdown_Controller MyController = (IZenmevelUI_Dropdown_Controller)Controller;
                    // The widget's option list may be longer than the item list here, so the index
                    // is checked before forwarding the hovered item.
                    if ( i < Items.Count )
                        MyController.HandleItemMouseover(Items[i]);
                    // Hovering an option skips the element-wide mouseover below.
                    return; //we don't want to do the overall mouseover in this case
                }
            }
            // Only reached when no option is hovered.
            if (LastHadMouseWithin)
            {
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle;
                IZenmevelUI_Dropdown_Controller MyController = (IZenmevelUI_Dropdown_Controller)Controller;
                MyController.HandleOverallMouseover();
            }
        }

        /// <summary>
        /// Selects the first item whose wrapped value matches: null matches only null, otherwise
        /// Equals decides. If nothing matches, the selection stays as it was.
        /// </summary>
        public void SetSelectedItem( object Item, DropdownSetType SetType )
        {
            for ( int i = 0; i < Items.Count; i++ )
            {
                IZenmevelUI_Dropdown_Option Option = Items[i];
                object OptionItem = Option.GetItem();
                if ( Item == null || OptionItem == null )
                {
                    if (Item != OptionItem)
                        continue;
                }
                else
                {
                    if (!Item.Equals(OptionItem))
                        continue;
                }
                //found it!
                SetSelectedIndex(i, SetType);
                return;
            }
        }
        public void SetSelectedIndex( int Index, DropdownSetType SetType )
        {
            // Out-of-range indexes change nothing, so any index is ignored while the list is
            // empty.
            if (Index < 0 ||
                Index >= Items.Count)
                return;
            // The widget is written only when it already has that index and the value differs from
            // the last write, which avoids re-setting it every call.
            if (Index < ReferenceDropdown.options.Count &&
                LastUnityObjectSelectedIndex != Index)
            {
                ReferenceDropdown.value = Index;
                LastUnityObjectSelectedIndex = Index;
            }
            // Refreshed even when the index is unchanged, so a replaced item at the same index is
            // picked up without a controller notification.
            CurrentlySelectedOption = Items[Index];
            // The controller hears only real index changes; for example, moving from 1 to 1 sends
            // nothing, but moving from 1 to 2 sends the option and the set type.
            if (LastInternalSelectedIndex != Index)
            {
                if (Controller != null)
                {
                    IZenmevelUI_Dropdown_Controller MyController = (IZenmevelUI_Dropdown_Controller)Controller;
                    if (MyController != null)
                        MyController.HandleSelectionChanged(CurrentlySelectedOption, SetType);
                }
            }

            // Stored after the notification, so the controller sees the old value through
            // GetSelectedIndex while handling the change.
            LastInternalSelectedIndex = Index;
        }

        public int GetSelectedIndex()
        {
            return LastInternalSelectedIndex;
        }

        /// <summary>
        /// Builds the caption: the controller's prefix, then the selected option's name when one
        /// exists, or only the prefix otherwise.
        /// </summary>
        public override void OnUpdateVolatileDataFromMainThread()
        {
            if (Controller == null)
            {
                if (!hasLoggedNull)
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null controller! " + ElementName, Verbosity.DoNotShow);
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

            IZenmevelUI_Dropdown_Controller MyController = (IZenmevelUI_Dropdown_Controller)Controller;
            // Every write into the buffer must sit between StartWritingToBuffer and
            // FinishWritingToBuffer.
            ZenmevelDoubleCharacterBuffer Buffer = Text.StartWritingToBuffer();
            MyController.GetMainTextToShowPrefixFromVolatile(Buffer);
            if (CurrentlySelectedOption != null)
                Buffer.Add(CurrentlySelectedOption.GetOptionNameFromVolatile());
            Text.FinishWritingToBuffer();
        }

        public override void ReadSubclassFieldsFromDirective(ZenmevelUI_CreateElementDirective directive)
        {
            // Null or empty directive values leave the current sound names in place.
            if (directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0)
                this.ClickSoundEffect = directive.ClickSoundEffect;
            if (directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0)
                this.ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;
        }

        private MouseHandlingResult OnClick(PointerEventData eventData)
        {
            // Tells the engine to ignore the next mouse-up and returns no flags, so the normal
            // click sound plays.
            Engine_Universal.GameSpecificEngine.RegisterThatNextMouseUpShouldBeIgnored();
            return MouseHandlingResult.None;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick == null)
                return;
            MouseHandlingResult Result = onClick(eventData);
            // DoNotPlayClickSound suppresses the normal sound, and the denied sound plays only
            // when PlayClickDeniedSound is also set. PlayClickDeniedSound alone still plays the
            // normal sound.
            if ((Result & MouseHandlingResult.DoNotPlayClickSound) == MouseHandlingResult.DoNotPlayClickSound)
            {
                if ((Result & MouseHandlingResult.PlayClickDeniedSound) == MouseHandlingResult.PlayClickDeniedSound)
                {
                    SFXItemTable.TryPlayItemByName_GUIOnly(ClickDeniedSoundEffect);
                }
            }
            else
            {
                SFXItemTable.TryPlayItemByName_GUIOnly(ClickSoundEffect);
            }
        }
    }
}
