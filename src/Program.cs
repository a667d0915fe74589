using System;
using System.Windows.Forms;

namespace LotExpander
{
  static class Program
  {
    /// <summary>
    /// Starts the program on its single form.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.Run(new PrimaryForm());
    }
  }
}
