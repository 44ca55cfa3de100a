/*
 * Starts the program's window: any command-line arguments go to Form4; otherwise Form1 runs, but
 * only when its error field is zero.
 */
namespace denji {
  using System;
  using System.Windows.Forms;

  public static class Program {
    [STAThread]
    public static void Main(string[] args) {
      if (args.Length > 0) {
        Application.Run(new Form4(args));
        return;
      }
      Form1 form = new Form1();
      // A nonzero error skips Application.Run, so the program exits without showing Form1.
      if (form.error == 0) {
        Application.Run(form);
      }
    }
  }
}
