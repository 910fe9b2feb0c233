 /*
  * Sets up visual styles and text rendering, then runs the main form on an STA thread.
  */
 using System ;
 using System.Windows.Forms ;

namespace PhotoManip
 {
  internal static class Program
  {
   [STAThread]
   private static void Main()
   {
    Application.EnableVisualStyles();
    Application.SetCompatibleTextRenderingDefault(false);
    Application.Run(new Form1());
   }
  }
 }
