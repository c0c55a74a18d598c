/*
 * These tests click the form's menu-bar items: font size, the predefined-macro flag stored under
 * HKCU, the About dialog and Exit. Menu items are found by position, with menu 0 holding the
 * options and menu 1 the help items.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace WDSClient.Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// Items are found by index, so reordering the menus would change which item each test
		/// clicks.
		/// </summary>
		private static MenuItem MenuItem(FormDriver driver, int menu, int item) => driver.Form.Menu.MenuItems[menu].MenuItems[item];

		[Fact]
		public void BiggerThenSmallerFontChangesTheFontsAndBack()
		{
			using (FormDriver driver = new FormDriver())
			{
				float size = driver.Catalogue.Font.Size;
				float listSize = driver.SeriesList.Font.Size;
				// Both font items share one handler: item 0 grows the fonts by 2 points and item 1
				// shrinks them back.
				driver.Click("opt_font_big_small_Click", MenuItem(driver, 0, 0));
				Assert.Equal(size + 2, driver.Catalogue.Font.Size);
				Assert.Equal(listSize + 2, driver.SeriesList.Font.Size);
				driver.Click("opt_font_big_small_Click", MenuItem(driver, 0, 1));
				Assert.Equal(size, driver.Catalogue.Font.Size);
				Assert.Equal(listSize, driver.SeriesList.Font.Size);
				Assert.Equal("Economy", driver.Catalogue.Nodes[0].Text);
			}
		}

		[Fact]
		public void UsePredefinedMacroIsStoredInTheRegistryAndCleared()
		{
			const string key = "HKEY_CURRENT_USER\\SOFTWARE\\Wdsclient";
			// The prior value is kept so that finally can restore it or delete it.
			object before = Registry.GetValue(key, "predefinedmacro", null);
			try
			{
				using (FormDriver driver = new FormDriver())
				{
					MenuItem item = MenuItem(driver, 0, 2);
					// Turning the flag on shows exactly one dialog and stores 1 as an int.
					Assert.Single(FormDriver.AnswerDialogs(() => driver.Click("opt_predefined_macro_Click", item)));
					Assert.Equal(1, Registry.GetValue(key, "predefinedmacro", null));
					Assert.True(item.Checked);
					// Turning it off is not wrapped in AnswerDialogs because no dialog is
					// expected.
					driver.Click("opt_predefined_macro_Click", item);
					Assert.Equal(0, Registry.GetValue(key, "predefinedmacro", null));
					Assert.Equal(0, driver.Form.s_predefinedmacro);
				}
			}
			finally
			{
				if (before == null)
				{
					Registry.CurrentUser.OpenSubKey("SOFTWARE\\Wdsclient", true)?.DeleteValue("predefinedmacro", false);
				}
				else
				{
					// It is written back as a DWord, since the asserts read 1 and 0 as int.
					Registry.SetValue(key, "predefinedmacro", before, RegistryValueKind.DWord);
				}
			}
		}

		[Fact]
		public void AboutShowsTheVersionInADialog()
		{
			using (FormDriver driver = new FormDriver())
			{
				string dialog = FormDriver.AnswerDialogs(() => driver.Click("help_about_Click", MenuItem(driver, 1, 0))).Single();
				Assert.StartsWith("WDS-Client: ", dialog);
				Assert.Contains("Version:\n" + typeof(WindowsFormsWDSClient.WDSClientUserInterface).Assembly.GetName().Version, dialog);
			}
		}

		[Fact]
		public void ExitEndsTheMessageLoop()
		{
			using (FormDriver driver = new FormDriver())
			{
				bool exited = true;
				// Windows Forms timers tick only while Application.Run pumps messages: exit fires
				// after 300 ms, and the 10-second guard closes the form and clears exited so a
				// stuck exit fails instead of hanging.
				Timer exit = new Timer { Interval = 300 };
				exit.Tick += (sender, e) => { exit.Stop(); driver.Click("WDSClient_exit_Click"); };
				Timer guard = new Timer { Interval = 10000 };
				guard.Tick += (sender, e) => { guard.Stop(); exited = false; driver.Form.Close(); };
				exit.Start();
				guard.Start();
				Application.Run(driver.Form);
				guard.Stop();
				Assert.True(exited);
			}
		}
	}
}
