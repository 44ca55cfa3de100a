using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// Drives the windows as a user does: menu items by their text, mouse events on a control.
static class Ui
{
	/// <summary>
	/// Follows menu texts level by level. First throws if a text is not found.
	/// </summary>
	public static ToolStripMenuItem item(Form form, params string[] path)
	{
		ToolStripItemCollection items = form.MainMenuStrip.Items;
		ToolStripMenuItem it = null;
		foreach (string text in path)
		{
			it = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
			items = it.DropDownItems;
		}
		return it;
	}

	public static void click(Form form, params string[] path)
	{
		item(form, path).PerformClick();
	}

	public static void mouse(Control control, string what, MouseButtons button, int x, int y)
	{
		// Calls the protected OnMouseDown, OnMouseMove or OnMouseUp directly, with one click and
		// no wheel delta.
		typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
	}

	public static T get<T>(object form, string name)
	{
		// Reads a non-public instance field by its name. A wrong name makes GetField return null,
		// so GetValue throws.
		return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	// the main window as the program starts it, run until the probe has n steps, then stopped
	public static denji.Form1 main_window(int n)
	{
		denji.Form1 form = new denji.Form1();
		while (VIEW.nmax < n) Thread.Sleep(50);
		click(form, "Stop");
		return form;
	}
}
