/*
 * Key-assignment editor for the page's selected button: handlers turn keyboard input, the modifier
 * check boxes, the predefined-key list, the macro and preset combos and the repeat radios into a
 * display name, a code and extra fields passed to KeySet. listSystemKey holds the chosen modifiers
 * (at most three), and checkedCount mirrors how many check boxes are ticked. dic_escapes is built
 * lazily from escapes and maps key names to display names. selKey holds the current non-modifier
 * key. SendKeyGroup combines listSystemKey and selKey into the name and HID code, and
 * MatchCustomKey goes the other way, from the button caption back into that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ML9Driver;

namespace ML903NearLink
{
	/// <summary>
	/// PageButton.xaml 的交互逻辑
	/// </summary>
	public partial class PageButton : Page
	{
		private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Only entries of escapes that split on a space into exactly two parts ("KeyName
			// DisplayName") go into the map.
			if (dic_escapes == null)
			{
				dic_escapes = new Dictionary<string, string>();
				foreach (string item in escapes)
				{
					var array = item.Split(' ');
					if (array.Length == 2)
					{
						dic_escapes.Add(array[0], array[1]);
					}
				}
			}

			// With Alt held, WPF reports Key.System and puts the real key in SystemKey.
			var key = e.Key == Key.System ? e.SystemKey : e.Key;

			if (listSystemKey == null)
			{
				listSystemKey = new List<Key>();
			}

			if (systemKeys.Contains(key))
			{
				if (e.IsDown)
				{
					var isContains = false;
					foreach (Key item in listSystemKey)
					{
						// Keys are matched by the last three letters of their names, so LeftCtrl
						// and RightCtrl ("trl") count as the same modifier and only the first one
						// pressed is kept.
						var lkey = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
						if (item.ToString().ToLower().Contains(lkey))
						{
							isContains = true;
							break;
						}
					}
					if (!isContains)
					{
						listSystemKey.Add(key);
					}
				}
				else
				{
					if (listSystemKey.Contains(key))
					{
						listSystemKey.Remove(key);
					}
				}

				// A Win key clears the custom key and sends an assignment with no main key.
				if (key == Key.LWin || key == Key.RWin)
				{
					text_custom.Text = "";
					selKey = Key.None;
					SendKeyGroup(Key.None);
				}
			}
			else
			{
				TextBox textbox = (TextBox)sender;
				var intKey = (int)key;
				string str = "";

				if (dic_escapes.ContainsKey(key.ToString()))
				{
					str = dic_escapes[key.ToString()];
				}
				else if (intKey >= 34 && intKey <= 43)
				{ //D0-9
					str = (intKey - 34).ToString();
				}
				else
				{
					str = key.ToString();
				}
				// NumPad keys lose their prefix, so NumPad5 shows as "5".
				str = str.Replace("NumPad", "");

				// Held modifiers are mirrored onto the check boxes before the assignment is sent.
				if (listSystemKey.Count > 0)
				{
					CheckSelectedSystemKey();
				}

				textbox.Text = str;
				selKey = key;
				SendKeyGroup(key);
			}

			// Marking the event handled keeps the TextBox from inserting the typed character, so
			// the text is only what this handler sets.
			e.Handled = true;
		}

		private void Checkbox_Click(object sender, RoutedEventArgs e)
		{
			if (listSystemKey == null)
			{
				listSystemKey = new List<Key>();
			}

			if (dic_escapes == null)
			{
				dic_escapes = new Dictionary<string, string>();
				foreach (string item in escapes)
				{
					var array = item.Split(' ');
					if (array.Length == 2)
					{
						dic_escapes.Add(array[0], array[1]);
					}
				}
			}

			CheckBox checkbox = (CheckBox)sender;

			// Tag is a 1-based index into checkKeys. Ticking is ignored once three modifiers are
			// listed.
			if (checkbox.IsChecked.Value)
			{
				if (listSystemKey.Count >= 3)
				{
					return;
				}
				listSystemKey.Add(checkKeys[int.Parse(checkbox.Tag.ToString()) - 1]);
			}
			else
			{
				// Unticking removes every entry sharing the last three letters, so both the left
				// and right variants of that modifier go.
				Key key = checkKeys[int.Parse(checkbox.Tag.ToString()) - 1];
				List<Key> lst = new List<Key>();
				foreach (Key item in listSystemKey)
				{
					var lkey = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
					if (!item.ToString().ToLower().Contains(lkey))
					{
						lst.Add(item);
					}
				}

				listSystemKey = lst;
			}

			checkedCount = listSystemKey.Count;
			SendKeyGroup(selKey);
		}

		private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
		{
			if (listSystemKey == null)
			{
				checkedCount = 0;
				listSystemKey = new List<Key>();
			}

			// Undoes the tick when three modifiers are already counted, which enforces the limit
			// of three.
			if (checkedCount >= 3)
			{
				CheckBox checkbox = (CheckBox)sender;
				checkbox.IsChecked = false;
				e.Handled = true;
				return;
			}

		}

		private void CheckSelectedSystemKey()
		{
			var strPreKey = "";
			checkedCount = 0;
			var list = listSystemKey;

			// Keeps only the first three modifiers in the order they were pressed.
			if (list.Count > 3)
			{
				listSystemKey = new List<Key>();
				for (int i = 0; i < 3; i++)
				{
					Key key = list[i];
					listSystemKey.Add(key);
				}
			}
			InitCustomKeyGroup();
			// Each listed key must have an entry in dic_escapes, because the indexer is used
			// directly. Its display name decides which check box is ticked, tested in the order
			// ctrl, shift, alt, win.
			foreach (Key item in listSystemKey)
			{
				strPreKey += dic_escapes[item.ToString()] + "+";
				if (dic_escapes[item.ToString()].ToLower().Contains("ctrl"))
				{
					Check_Ctrl.IsChecked = true;
					checkedCount++;
				}
				else if (dic_escapes[item.ToString()].ToLower().Contains("shift"))
				{
					Check_Shift.IsChecked = true;
					checkedCount++;
				}
				else if (dic_escapes[item.ToString()].ToLower().Contains("alt"))
				{
					Check_Alt.IsChecked = true;
					checkedCount++;
				}
				else if (dic_escapes[item.ToString()].ToLower().Contains("win"))
				{
					Check_Win.IsChecked = true;
					checkedCount++;
				}
			}

		}

		private void SendKeyGroup(Key curKey)
		{
			string str = "";
			// Builds the display name, for example [LeftCtrl] with text "A" gives "<Ctrl name>+A".
			// The trailing '+' is trimmed when there is no custom text.
			foreach (Key item in listSystemKey)
			{
				str += dic_escapes[item.ToString()] + "+";
			}

			// The HID code is built from curKey's virtual key plus one flag for each left and
			// right modifier.
			KeySet((str + text_custom.Text).TrimEnd('+'), ML9Driver.HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey),
				false,
				listSystemKey.Contains(Key.LeftCtrl),
				listSystemKey.Contains(Key.LeftShift),
				listSystemKey.Contains(Key.LeftAlt),
				listSystemKey.Contains(Key.LWin),
				listSystemKey.Contains(Key.RightCtrl),
				listSystemKey.Contains(Key.RightShift),
				listSystemKey.Contains(Key.RightAlt),
				listSystemKey.Contains(Key.RWin)), "", "", "", "", "");
		}

		private void InitCustomKeyGroup()
		{
			checkedCount = 0;
			Check_Ctrl.IsChecked = false;
			Check_Shift.IsChecked = false;
			Check_Win.IsChecked = false;
			Check_Alt.IsChecked = false;
		}

		private void MatchCustomKey()
		{
			// Rebuilds the editor state from the selected button's caption, split on '+'. The
			// cases read checkKeys in the order ctrl 0, alt 1, shift 2, win 3.
			listSystemKey = new List<Key>();
			InitCustomKeyGroup();
			text_custom.Text = "";
			selKey = Key.None;
			var titmp = ((TextBlock)button_select.Content).Text;
			var tiarr = titmp.Split('+');
			for (int i = 0; i < tiarr.Length; i++)
			{
				var val = tiarr[i];
				switch (val.Trim().ToLower())
				{
					case "win":
						Check_Win.IsChecked = true;
						listSystemKey.Add(checkKeys[3]);
						break;
					case "ctrl": Check_Ctrl.IsChecked = true;
						listSystemKey.Add(checkKeys[0]);
						break;
					case "alt": Check_Alt.IsChecked = true;
						listSystemKey.Add(checkKeys[1]);
						break;
					case "shift":
						Check_Shift.IsChecked = true;
						listSystemKey.Add(checkKeys[2]);
						break;
					default:
						// Parts that are Chinese or are predefined key names are skipped. If
						// several parts remain, the last one wins.
						if (!ML9Driver.Universal.isChinese(val) && !listPredefine.Contains(val))
						{
							text_custom.Text = val;

							// The key name is turned back into a Key, mapping display names from
							// escapes back to their key names first.
							if (text_custom.Text.Length > 0)
							{
								try
								{
									var kc = new KeyConverter();
									var keyName = val;
									foreach (string item in escapes)
									{
										var array = item.Split(' ');
										if (array.Length == 2 && array[1] == val)
										{
											keyName = array[0];
											break;
										}
									}
									// A name KeyConverter cannot parse leaves selKey as Key.None.
									selKey = (Key)kc.ConvertFromString(keyName);
								}
								catch (Exception)
								{
									selKey = Key.None;
								}

							}
						}
						break;
				}

			}
		}


		private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				var mfile = (RecordFiles)e.AddedItems[0];
				// The module id is the last character of the record title. After saving it, JSON
				// data and the page are reloaded before listeners are notified.
				ML903NearLink.Common.Config.Configs.Module.module = mfile.title.Substring(mfile.title.Length - 1);
				ML903NearLink.Common.Config.SaveModule();
				ML903NearLink.Common.JsonData.Init();
				Page_Loaded(null, null);
				CZNotification.Post("MODULECHANGE", true);
			}
		}

		private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				PredefinedKey value = (PredefinedKey)e.AddedItems[0];

				// Names are compared with the localized strings, so "custom" and "default" are
				// told apart from ordinary predefined keys by text.
				if (value.name.Equals(ML9Driver.Universal.LanguageString("button_custom")))
				{
					custom.Visibility = Visibility.Visible;
					MatchCustomKey();
				}
				else if (value.name.Equals(ML9Driver.Universal.LanguageString("button_default")))
				{
					custom.Visibility = Visibility.Collapsed;
					KeySet_Default();
				}
				else
				{
					custom.Visibility = Visibility.Collapsed;
					text_custom.Focus();
					if (value.name.Contains(ML9Driver.Universal.LanguageString("button_open_url")))
					{
						isKeyNameEqualsOpenUrl = true;
					}
					else
					{
						isKeyNameEqualsOpenUrl = false;
					}
					KeySet(value.name, value.code, "", "", "", "", "");
				}
			}
		}

		private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{

				curMacro = new Macro();
				curMacroTitle = (string)e.AddedItems[0];
				// If several macros share the title, the last one is used. If none match, an empty
				// Macro is used.
				foreach (Macro item in ML903NearLink.Common.JsonData.mouseMacro)
				{
					if (item.title == curMacroTitle)
					{
						curMacro = item;
					}
				}

				if (curMacro.MacroInfos.Length == 0)
				{
					lblUnable.Content = string.Format(Application.Current.Resources["button_macro_tips4"].ToString(), curMacro.title);
					lblUnable.Visibility = Visibility.Visible;
				}
				else
				{
					lblUnable.Visibility = Visibility.Collapsed;
				}

				// The repeat mode is "10001" for press, "10002" for release, the count text for
				// count, and "0" for default.
				var data = "0";
				if (radio_press.IsChecked.Value)
				{
					data = "10001";
				}
				else if (radio_release.IsChecked.Value)
				{
					data = "10002";
				}
				else if (radio_count.IsChecked.Value)
				{
					data = text_count.Text.Trim();
				}

				// Tag 3, for example, gives "100377".
				curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";

				KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", data);
			}
		}


		private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				PresetText pstext = new PresetText();
				var title = (string)e.AddedItems[0];
				foreach (PresetText item in ML903NearLink.Common.JsonData.mousePresetText)
				{
					if (item.title == title)
					{
						pstext = item;
					}
				}

				// Tag 5, for example, gives "062500". Unlike the macro code, the tag is not
				// zero-padded here.
				KeySet(title, string.Format("062{0}00", button_select.Tag), "", "", pstext.id, pstext.content, "");
			}
		}

		private void radio_Checked(object sender, RoutedEventArgs e)
		{
			string data = "0";
			RadioButton radioButton = (RadioButton)sender;
			radioButton.IsChecked = true;
			// Tags 0 to 3 are default, press, release and count, and the others are cleared by
			// hand to keep the choice exclusive.
			switch (radioButton.Tag.ToString())
			{
				case "0":
					radio_count.IsChecked = false;
					radio_release.IsChecked = false;
					radio_press.IsChecked = false;
					break;
				case "1":
					radio_count.IsChecked = false;
					radio_release.IsChecked = false;
					radio_default.IsChecked = false;
					data = "10001";
					break;
				case "2":
					radio_count.IsChecked = false;
					radio_default.IsChecked = false;
					radio_press.IsChecked = false;
					data = "10002";
					break;
				case "3":
					radio_default.IsChecked = false;
					radio_release.IsChecked = false;
					radio_press.IsChecked = false;
					data = text_count.Text.Trim();
					break;
			}

			// Nothing is sent until a macro has been chosen in the combo.
			if (curMacroTitle == null)
			{

			}
			else
			{
				KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", data);
			}
		}

		private void text_count_TextChanged(object sender, TextChangedEventArgs e)
		{
			radio_count.IsChecked = true;
			radio_default.IsChecked = false;
			radio_release.IsChecked = false;
			radio_press.IsChecked = false;
			// Clamps the count to 1..10000. Setting Text raises this handler again, which then
			// sees an in-range value. Text that does not parse, such as an empty box, is passed on
			// unchanged.
			if (int.TryParse(text_count.Text, out int n))
			{
				if (n > 10000)
				{
					text_count.Text = "10000";
					text_count.CaretIndex = text_count.Text.Length;
				}
				else if (n <= 0)
				{
					text_count.Text = "1";
					text_count.CaretIndex = text_count.Text.Length;
				}
			}


			if (curMacroTitle == null)
			{

			}
			else
			{
				KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
			}
		}

		private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Rejects any typed text that contains a non-digit.
			e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
		}

		private void Page_MouseUp(object sender, MouseButtonEventArgs e)
		{
			tabviewClose();
		}

		private void Img_MouseDown(object sender, MouseButtonEventArgs e)
		{
			tabviewClose();
		}

		private void tabviewClose()
		{
			// Clearing curMacroTitle stops later radio or count changes from sending a macro
			// assignment.
			if (button_select == null) return;
			ChangeButtonSelect(button_select, false);
			lblUnable.Visibility = Visibility.Collapsed;
			tabview.Visibility = Visibility.Collapsed;
			selKey = Key.None;
			curMacroTitle = null;
		}
	}
}
