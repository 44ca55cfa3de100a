using System.IO;
using System.Linq;
using Xunit;

// The solver, VIEW and M3D keep their state in static fields: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BatchTests
{
	// A sample model written by EDIT, run by Program's batch start, gives MODEL.log.
	[Fact]
	public void Batch_run_writes_the_report()
	{
		string model = Path.Combine(Path.GetTempPath(), "denji_batch_sample1");
		File.Delete(model + ".log");
		using (EDIT edit = new EDIT(0))
		using (Stream st = File.Create(model))
		{
			edit.sample(1);
			edit.write_file(st);
		}

		denji.Program.Main(new[] { "-n", "120", model });

		string[] lines = File.ReadAllLines(model + ".log");
		int t = System.Array.IndexOf(lines, "# Time domain");
		Assert.Equal("# Frequency domain", lines[1]);
		Assert.Equal(2 + 1 + 320, t);
		Assert.Equal(120, lines.Length - t - 2);
		// the probe sees the field: Ex at the last step is not zero
		double ex = double.Parse(lines.Last().Split(' ')[10], System.Globalization.CultureInfo.InvariantCulture);
		Assert.NotEqual(0.0, ex);
	}
}
