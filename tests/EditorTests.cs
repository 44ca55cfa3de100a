/*
 * Drives Form2 through its menus, mouse events and text boxes, then checks EDIT and the FDTD
 * solver's static fields. Each test builds a fresh solver and M3D, then shows a form. The tests
 * cover save and reload, a sample reaching the solver on close, painting and erasing in each
 * plane, probe placement and measurement, unit-suffixed input, and reading files in the older
 * format.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Form2, the model editor, over EDIT
public class EditorTests
{
	static string temp(string name) { return Path.Combine(Path.GetTempPath(), name); }

	// the editor as Form1 opens it, over a solver
	static FDTD fdtd;

	/// <summary>
	/// Creates FDTD and M3D before the form, so closing the form has a solver to receive the model.
	/// </summary>
	static denji.Form2 editor()
	{
		fdtd = new FDTD();
		new M3D();
		denji.Form2 form = new denji.Form2();
		form.Show();
		return form;
	}

	static void drag(Form form, MouseButtons button, int x0, int y0, int x1, int y1)
	{
		// The +3 aims at the middle of a 7-px cell, so cell_x and cell_y return exactly x0 and y0.
		Ui.mouse(form, "Down", button, x0 * 7 + 3, EDIT.yoff + y0 * 7 + 3);
		Ui.mouse(form, "Move", button, x1 * 7 + 3, EDIT.yoff + y1 * 7 + 3);
		Ui.mouse(form, "Up", button, x1 * 7 + 3, EDIT.yoff + y1 * 7 + 3);
	}

	[Fact]
	public void Save_then_open_gives_the_same_model()
	{
		string file = temp("denji_saved");
		using (denji.Form2 a = editor())
		using (denji.Form2 b = editor())
		{
			Ui.click(a, "File", "Sample", "Sample 0");
			drag(a, MouseButtons.Left, 1, 1, 3, 2);
			a.save_file(file);
			Ui.click(b, "File", "Sample", "Sample 2");
			// Holding the file open checks that open_file needs only read access.
			using (File.OpenRead(file))// another reader holds it, so it opens for reading only
				b.open_file(file);

			Assert.Equal("denji_saved", b.edit.name);
			Assert.Equal(a.edit.mat.Cast<byte>(), b.edit.mat.Cast<byte>());
			for (int i = 0; i < 6; i++)
			{
				Assert.Equal(a.edit.sig[i], b.edit.sig[i], 6);
				Assert.Equal(a.edit.er[i], b.edit.er[i], 6);
				Assert.Equal(a.edit.ur[i], b.edit.ur[i], 6);
			}
			Assert.Equal(new[] { 0.001, 0.0005, 1e9, 1, -1 }, new[] { b.edit.dxy, b.edit.dz, b.edit.sfreq, b.edit.sp, b.edit.sm });
			Assert.Equal(new[] { 2, 2, 1 }, new[] { EDIT.stype, EDIT.sdir, EDIT.smat });// pulse along z
			Assert.Equal("1.00G", Ui.get<TextBox[]>(b, "valueTextBox")[2].Text);
		}
	}

	[Fact]
	public void A_sample_reaches_the_solver_when_the_editor_closes()
	{
		using (denji.Form2 form = editor())
		{
			Ui.click(form, "File", "Sample", "Sample 3");
			Ui.click(form, "File", "Close");

			// sample 3: a fixed voltage, a + and a - switch between 1e10 S/m (element 6) and water
			Assert.Equal(new[] { 4, 3, 3 }, FDTD.src.Select(s => s.type));
			Assert.Equal(new[] { 1.0, 1, -1 }, FDTD.src.Select(s => s.volt));
			Assert.Equal(new[] { 1e10, 1e10, UNIT.SG_H2O }, FDTD.src.Select(s => s.sig_on));
			Assert.Equal(new[] { 1e10, UNIT.SG_H2O, 1e10 }, FDTD.src.Select(s => s.sig_off));
			Assert.All(FDTD.src, s => Assert.Equal(2, s.dir));
			Assert.Equal(0.0005, FDTD.dz);
		}
	}

	[Fact]
	public void Paint_and_erase_a_rectangle_in_each_edit_plane()
	{
		using (denji.Form2 form = editor())
		{
			Ui.click(form, "File", "Sample", "Empty");
			Ui.get<NumericUpDown>(form, "layerUpDown").Value = 5;
			foreach (string plane in new[] { "X-Y", "Y-Z", "Z-X" })
			{
				Ui.click(form, "Direction", plane);
				// The drag runs backward to check that a reversed rectangle still fills the 3×3
				// block.
				drag(form, MouseButtons.Left, 4, 5, 2, 3);// from the lower right to the upper left
				Assert.Equal(9, form.edit.mat.Cast<byte>().Count(m => m == 1));
				for (int x = 2; x <= 4; x++)
					for (int y = 3; y <= 5; y++)
						Assert.Equal(1, form.edit.get_mat(x, y, 5));

				// An erase rectangle larger than the painted block clears it completely.
				drag(form, MouseButtons.Right, 1, 1, 10, 10);
				Assert.All(form.edit.mat.Cast<byte>(), m => Assert.Equal(0, m));
			}
			Ui.click(form, "Direction", "X-Y");
			// A click without movement paints exactly one cell.
			drag(form, MouseButtons.Left, 2, 3, 2, 3);
			Assert.Equal(1, form.edit.mat[2, 3, 5]);
		}
	}

	[Fact]
	public void The_probe_lands_where_the_solver_measures()
	{
		using (denji.Form2 form = editor())
		{
			Ui.click(form, "File", "Sample", "Sample 1");
			Ui.get<ComboBox>(form, "materialComboBox").SelectedItem = "probe";
			Ui.get<NumericUpDown>(form, "layerUpDown").Value = 7;
			drag(form, MouseButtons.Left, 10, 20, 10, 20);
			// Placing the probe leaves the cell's material unchanged.
			Assert.Equal(0, form.edit.get_mat(10, 20, 7));
			Ui.click(form, "File", "Close");

			// Writes a marker into the solver's field and expects both measure and the editor's
			// tooltip to report it back.
			FDTD.ex[(10 * 81 - 20) * 81 - 7 + 58310] = 123;
			FIELD f = new FIELD();
			fdtd.measure(ref f);
			Assert.Equal(123, f.ex);
			Assert.StartsWith("E=(123,", form.edit.get_value(10, 20, 7));
		}
	}

	[Fact]
	public void A_value_typed_with_its_unit_reaches_the_solver()
	{
		using (denji.Form2 form = editor())
		{
			Ui.get<TextBox[]>(form, "valueTextBox")[0].Text = "2m";
			Ui.get<TextBox[]>(form, "sigTextBox")[0].Text = "";
			Ui.click(form, "File", "Close");
			Assert.Equal(0.002, FDTD.dx);
			Assert.Equal(0.002, FDTD.dy);
			Assert.Equal(0.0, FDTD.sg[(40 * 80 + 40) * 80 + 40]);// material 0: an empty box reads 0
		}
	}

	[Fact]
	public void Old_files_take_the_source_type_from_the_frequency()
	{
		string file = temp("denji_old");
		using (denji.Form2 form = editor())
		{
			foreach (double freq in new[] { 0.0, -2e9 })
			{
				Ui.click(form, "File", "Sample", "Sample 1");
				form.edit.sfreq = freq;
				using (Stream st = File.Create(file))
				{
					form.edit.write_file(st);
					// Overwriting the last byte with 3 makes the file read as version 3.
					st.Position = st.Length - 1;
					st.WriteByte(3);// version 3
				}
				form.open_file(file);
				// A frequency of 0 must load as Gauss (1); a negative one must load as a pulse (2)
				// with its sign removed, and the element is set to 6.
				Assert.Equal(freq == 0 ? 1 : 2, EDIT.stype);// Gauss, or a pulse
				Assert.Equal(freq == 0 ? 0 : 2e9, form.edit.sfreq);
				Assert.Equal(6, EDIT.smat);
			}
		}
	}
}
