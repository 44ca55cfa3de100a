using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The solver, VIEW and M3D keep their state in static fields: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BatchTests
{
	// sample 1, written by EDIT
	static string sample(string name)
	{
		string model = Path.Combine(Path.GetTempPath(), name);
		// Removes an old report, so the checks below read only what this run writes.
		File.Delete(model + ".log");
		using (EDIT edit = new EDIT(0))
		using (Stream st = File.Create(model))
		{
			edit.sample(1);
			edit.write_file(st);
		}
		return model;
	}

	// A sample model, run by Program's batch start, gives MODEL.log.
	[Fact]
	public void Batch_run_writes_the_report()
	{
		string model = sample("denji_batch_sample1");
		using (File.OpenRead(model))// another reader holds it, so it opens for reading only
			denji.Program.Main(new[] { "-n", "120", model });

		string[] lines = File.ReadAllLines(model + ".log");
		// The report begins with three lines, then 320 frequency rows, so the time header sits at
		// 323.
		int t = System.Array.IndexOf(lines, "# Time domain");
		Assert.Equal("# Frequency domain", lines[1]);
		Assert.Equal(2 + 1 + 320, t);
		// Two lines follow the time header, then one row for each of the 120 steps.
		Assert.Equal(120, lines.Length - t - 2);
		// the probe sees the field: Ex at the last step is not zero
		double ex = double.Parse(lines.Last().Split(' ')[10], System.Globalization.CultureInfo.InvariantCulture);
		Assert.NotEqual(0.0, ex);
	}

	[Fact]
	public void The_batch_window_is_retitled_and_closed_on_its_own_thread()
	{
		string model = sample("denji_batch_thread");
		List<int> threads = new List<int>();
		denji.Form4 form = new denji.Form4(new[] { "-n", "5", model });
		// Each id is recorded, so the test can assert all three events ran on the thread running
		// Application.Run.
		form.TextChanged += (s, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
		form.FormClosed += (s, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
		Application.Run(form);
		Assert.True(File.Exists(model + ".log"));
		Assert.Equal(3, threads.Count);// the model's name, the end, closed
		Assert.All(threads, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t));
	}
}
