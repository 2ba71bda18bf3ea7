/*
 * Lets the user create, rename, delete, edit, import and export named preset texts held in
 * JsonData.mousePresetText, and each change is written back through JsonData.Save_MousePresetText.
 * Button clicks are dispatched on the button's Tag string. The selected entry is kept in
 * selPresetText, which is set by list selection and cleared when the page is hidden. New and
 * rename share one name panel, and its Tag ("0" create, "1" rename) tells SavePresetTextName which
 * path to take. After a save or rename, CheckMouseButton copies the entry's title and content into
 * the button settings that reference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using HandyControl.Controls;
using TorroBex.Common;
using ML9Driver;

namespace TorroBex
{
	/// <summary>
	/// PagePresetText.xaml 的交互逻辑
	/// </summary>
	public partial class PagePresetText : Page
	{
		private static PagePresetText _instance = null;

		/// <summary>
		/// Builds the page on first access and returns that same object afterwards; the public
		/// constructor still allows other instances to be made.
		/// </summary>
		public static PagePresetText instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PagePresetText();
				}
				return _instance;
			}
		}

		public PagePresetText()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The entry currently selected in list_box, or null when nothing is selected;
		/// CheckMouseButton and RenamePresetText require it to be non-null.
		/// </summary>
		private PresetText selPresetText = null;
		#region 系统事件处理

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// Subscribes to the "ENABLE" notification so a bool can enable or disable the whole
			// page; this runs on every Loaded event.
			ML9Driver.CZNotification.Add("ENABLE", (obj) =>
			{
				this.IsEnabled = obj;
			});
		}

		/// <summary>
		/// Optional callback invoked with true after a successful save; it may be left null.
		/// </summary>
		public Action<bool> tip_action;

		private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				// Rebinding each time the page is shown makes the list use whatever collection
				// JsonData.mousePresetText holds at that moment.
				list_box.DataContext = JsonData.mousePresetText;
				InitUI();
			}
			else
			{
				// Hiding the page resets the selection and the name panel, so the next visit
				// starts with nothing selected.
				selPresetText = null;
				list_box.SelectedIndex = -1;
				Grid_Rename.Visibility = Visibility.Hidden;
			}
		}
		#endregion


		void Button_Click(object sender, RoutedEventArgs e)
		{
			Button b = (Button)sender;
			this.Focus();
			// Tags that match no case are ignored.
			switch (b.Tag.ToString())
			{
				case "5": //清空文本
					txt_content.Text = "";
					break;
				case "6": //保存
					SaveCurPesetText();
					break;
				case "10": //新建
					Grid_Rename.Visibility = Visibility.Visible;
					// Tag "0" marks the name panel as create mode for SavePresetTextName; Tag "1"
					// below marks rename mode.
					Grid_Rename.Tag = "0";
					CreatePresetText();
					Txt_NewName.Focus();
					break;
				case "11": //重命名
					Grid_Rename.Visibility = Visibility.Visible;
					Grid_Rename.Tag = "1";
					RenamePresetText();
					break;
				case "12": //删除
					if (selPresetText != null)
					{
						DeleteSelectPresetText();
					}
					break;
				case "13": //导入
					ReadOtherConfig();
					// The list is saved after the dialog even when it was cancelled and nothing
					// was added.
					JsonData.Save_MousePresetText();
					break;
				case "14": //导出
					SavePresetTextFile();
					break;
				case "20": //确认重命名
					SavePresetTextName();
					list_box.IsEnabled = true;
					break;
				case "21": //取消重命名
					InitUI();
					list_box.IsEnabled = true;
					Grid_Rename.Visibility = Visibility.Hidden;
					break;
			}
		}

		private void SavePresetTextName()
		{

			// Only space characters are removed before the emptiness check, so a name made only of
			// spaces is rejected.
			if (Txt_NewName.Text.Replace(" ", "").Equals(""))
			{
				MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["preset_text_enter_name_tips"], Txt_NewName.Text), ML9Driver.Universal.LanguageString("tips"), (MessageBoxResult callback) =>
				{

				});
				return;
			}


			// The match is an exact, case-sensitive comparison on the untrimmed text. In rename
			// mode, entering the entry's own current name also counts as a duplicate.
			var configNameILinq = from ma in JsonData.mousePresetText
								  where ma.title.Equals(Txt_NewName.Text)
								  select ma;

			if (configNameILinq.FirstOrDefault() != null)
			{
				MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["preset_text_enter_name_tips2"], Txt_NewName.Text), ML9Driver.Universal.LanguageString("tips"), (MessageBoxResult callback) =>
				{

				});
				InitUI();
				return;
			}

			PresetText sm = null;
			switch (Grid_Rename.Tag.ToString())
			{
				case "0":
					sm = new PresetText();
					// The id is the current tick count as text, for example "638400000000000000".
					sm.id = DateTime.Now.Ticks.ToString();
					sm.title = Txt_NewName.Text;
					sm.content = "";
					JsonData.mousePresetText.Add(sm);

					// Selecting the last index picks the appended entry, and the selection handler
					// turns it into selPresetText before CheckMouseButton runs.
					list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;

					break;
				case "1":
					selPresetText.title = Txt_NewName.Text.Trim();
					break;
			}
			JsonData.Save_MousePresetText();
			CheckMouseButton();

			Grid_Rename.Visibility = Visibility.Hidden;
			InitUI();
		}

		/// <summary>
		/// 创建预设文本
		/// </summary>
		private void CreatePresetText()
		{
			// The list and the details stay disabled while the name panel is open; InitUI enables
			// them again.
			Stack_PresetTextList.IsEnabled = false;
			Grid_PresetDetails.IsEnabled = false;

			Grid_Rename.Visibility = Visibility.Visible;
			Txt_NewName.Text = "";
			list_box.IsEnabled = false;
		}

		/// <summary>
		/// 重命名
		/// </summary>
		private void RenamePresetText()
		{
			Stack_PresetTextList.IsEnabled = false;
			Grid_PresetDetails.IsEnabled = false;

			Grid_Rename.Visibility = Visibility.Visible;
			Txt_NewName.Text = selPresetText.title;
			list_box.IsEnabled = false;
		}

		/// <summary>
		/// 删除
		/// </summary>
		private void DeleteSelectPresetText()
		{
			// Deletion runs only in the OK callback. Iterating over a ToList snapshot lets Remove
			// change the real collection without breaking the loop.
			MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["preset_text_delete_tips"], selPresetText.title), ML9Driver.Universal.LanguageString("tips"), (MessageBoxResult callback) =>
			{
				if (callback == MessageBoxResult.OK)
				{
					foreach (PresetText m in JsonData.mousePresetText.ToList())
					{
						if (m.id == selPresetText.id)
						{
							JsonData.mousePresetText.Remove(m);
							list_box.SelectedIndex = -1;
							// Calling the handler with null arguments takes its else branch. The
							// id is now gone from the list, so selPresetText and the text box are
							// cleared.
							list_box_SelectionChanged(null, null);
							break;
						}
					}
					JsonData.Save_MousePresetText();
					InitUI();
				}
			});
		}


		/// <summary>
		/// 导出配置
		/// </summary>
		private void SavePresetTextFile()
		{
			if (selPresetText != null)
			{
				// An entry with empty content cannot be exported; a tip is shown instead.
				if (selPresetText.content == "")
				{
					MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("tips_preset_text_export_tips"), ML9Driver.Universal.LanguageString("tips"), (MessageBoxResult callback) =>
					{

					});
					return;
				}

				Microsoft.Win32.SaveFileDialog ofd = new Microsoft.Win32.SaveFileDialog
				{
					Title = ML9Driver.Universal.LanguageString("macro_save_other"),
					DefaultExt = "preset",
					Filter = "txt files (*.txt)|*.txt"
				};
				if (ofd.ShowDialog() == true)
				{
					// The file holds the title, the separator character and then the content. For
					// title "Hi" and content "abc", it contains "Hi↖abc". The Join over a
					// one-element array returns the content unchanged.
					string val = string.Join("↖", new string[] { selPresetText.content });
					val = selPresetText.title + "↖" + val;
					System.IO.File.WriteAllText(ofd.FileName, val);
				}
			}
		}

		/// <summary>
		/// 导入预设文本
		/// </summary>
		private void ReadOtherConfig()
		{
			Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
			// Only ofd.FileName, the first selected file, is read even when several are chosen.
			ofd.Multiselect = true;
			ofd.Title = ML9Driver.Universal.LanguageString("macro_select_file");
			ofd.Filter = "txt files (*.txt)|*.txt";

			if (ofd.ShowDialog() == true)
			{
				string content = System.IO.File.ReadAllText(ofd.FileName);
				if (!string.IsNullOrEmpty(content) && content.Contains("↖"))
				{
					// The Contains check above guarantees at least two parts, so array[1] exists.
					// Any content after a second separator is dropped.
					string[] array = content.Split('↖');

					if (array.Length > 0)
					{
						string title = array[0];


						var configNameILinq = from ma in JsonData.mousePresetText
											  where ma.title.Equals(title)
											  select ma;
						if (configNameILinq.FirstOrDefault() != null)
						{
							// Picks the first free numbered suffix: if "Hi" and "Hi(1)" exist, the
							// import becomes "Hi(2)". After 9999 taken suffixes, the title is left
							// unchanged.
							for (int i = 1; i < 10000; i++)
							{
								var configNameILinq2 = from ma in JsonData.mousePresetText
													   where ma.title.Equals(title + "(" + i + ")")
													   select ma;
								if (configNameILinq2.FirstOrDefault() == null)
								{
									title = title + "(" + i + ")";
									break;
								}
							}

						}


						PresetText sm = new PresetText();
						sm.id = DateTime.Now.Ticks.ToString();
						sm.title = title;
						sm.content = array[1];
						JsonData.mousePresetText.Add(sm);

						list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
					}

				}
				else
				{
					MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("preset_text_tips"), ML9Driver.Universal.LanguageString("tips"), (MessageBoxResult callback) =>
					{

					});
				}
			}
		}

		/// <summary>
		/// 保存当前预设文本
		/// </summary>
		private void SaveCurPesetText()
		{
			try
			{
				if (selPresetText == null)
				{
					return;
				}
				// Copies the edited text into the selected entry. The loop puts it back at the
				// slot with the same id, or appends it if no slot matches.
				selPresetText.content = txt_content.Text;

				bool isfind = false;
				for (var i = 0; i < JsonData.mousePresetText.Count; i++)
				{
					var item = JsonData.mousePresetText[i];
					if (item.id == selPresetText.id)
					{
						//修改
						JsonData.mousePresetText[i] = selPresetText;
						isfind = true;
						break;
					}
				}
				if (!isfind)
				{
					JsonData.mousePresetText.Add(selPresetText);
				}


				tip_action?.Invoke(true);

				// This runs before the list is saved, so matching button settings get the new
				// content in the same pass.
				CheckMouseButton();

				JsonData.Save_MousePresetText();

				InitUI();
			}
			catch (Exception ex)
			{
				LogHelper.logInfo(ex.Message);
			}
		}

		#region 数据显示

		void InitUI()
		{
			Stack_PresetTextList.IsEnabled = true;
			list_box.IsEnabled = true;

			// An empty list forces the selection to clear, so the checks below disable the
			// per-entry buttons.
			if (list_box.Items.Count == 0)
			{
				selPresetText = null;
			}

			if (selPresetText != null)
			{
				list_box.SelectedItem = selPresetText;
				txt_content.IsEnabled = true;
			}



			Grid_PresetDetails.IsEnabled = true;
			// This only disables controls. With a selection, save and clear are left to the
			// selection and text-changed handlers.
			if (list_box.Items.Count == 0 || selPresetText == null)
			{
				btn_rename.IsEnabled = false;
				btn_delete.IsEnabled = false;
				btn_export.IsEnabled = false;

				btn_save.IsEnabled = false;
				btn_clear.IsEnabled = false;
				txt_content.IsEnabled = false;
			}
		}


		/// <summary>
		/// Checks eight button settings in turn, and for each whose preset_id equals the selected
		/// id, copies the title and content. It requires selPresetText to be non-null and does not
		/// save Config itself.
		/// </summary>
		private void CheckMouseButton()
		{
			if (Config.Configs.Param.left.preset_id == selPresetText.id)
			{
				Config.Configs.Param.left.title = selPresetText.title;
				Config.Configs.Param.left.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.right.preset_id == selPresetText.id)
			{
				Config.Configs.Param.right.title = selPresetText.title;
				Config.Configs.Param.right.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.wheel_click.preset_id == selPresetText.id)
			{
				Config.Configs.Param.wheel_click.title = selPresetText.title;
				Config.Configs.Param.wheel_click.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.wheel_down.preset_id == selPresetText.id)
			{
				Config.Configs.Param.wheel_down.title = selPresetText.title;
				Config.Configs.Param.wheel_down.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.wheel_up.preset_id == selPresetText.id)
			{
				Config.Configs.Param.wheel_up.title = selPresetText.title;
				Config.Configs.Param.wheel_up.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.key_4.preset_id == selPresetText.id)
			{
				Config.Configs.Param.key_4.title = selPresetText.title;
				Config.Configs.Param.key_4.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.key_5.preset_id == selPresetText.id)
			{
				Config.Configs.Param.key_5.title = selPresetText.title;
				Config.Configs.Param.key_5.preset_txt = selPresetText.content;
			}
			if (Config.Configs.Param.dpi_key.preset_id == selPresetText.id)
			{
				Config.Configs.Param.dpi_key.title = selPresetText.title;
				Config.Configs.Param.dpi_key.preset_txt = selPresetText.content;
			}
		}



		private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e != null && e.AddedItems.Count > 0)
			{
				btn_rename.IsEnabled = true;
				btn_delete.IsEnabled = true;
				btn_export.IsEnabled = true;
				txt_content.IsEnabled = true;

				// The new object is overwritten at once; the selected list item itself becomes
				// selPresetText.
				selPresetText = new PresetText();
				selPresetText = (PresetText)e.AddedItems[0];
				// Setting Text raises TextChanged, which enables save; resetting save just below
				// makes a freshly loaded entry show no unsaved edit.
				txt_content.Text = selPresetText.content;

				btn_save.IsEnabled = false;
				btn_clear.IsEnabled = false;
				if (txt_content.Text.Length > 0)
				{
					btn_clear.IsEnabled = true;
				}
			}
			else
			{
				// When the selection is cleared, the current entry is kept only while its id still
				// exists in the collection.
				PresetText val = null;
				if (selPresetText != null)
				{
					val = JsonData.mousePresetText.Where(m => m.id.Equals(selPresetText.id)).FirstOrDefault();
				}
				if (val == null)
				{
					selPresetText = null;
					txt_content.Text = "";
				}
			}
		}
		#endregion

		#region 预设文件文本改变事件处理

		private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
		{
		}

		private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
		{
		}

		private void txt_content_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any edit, including a programmatic one, enables save, while clear tracks whether the
			// box holds any text.
			btn_save.IsEnabled = true;
			if (txt_content.Text.Length == 0)
			{
				btn_clear.IsEnabled = false;
			}
			else
			{
				btn_clear.IsEnabled = true;
			}
		}
		#endregion

	}
}
