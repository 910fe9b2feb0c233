 using System.Windows.Forms ;
 using Xunit ;

namespace PhotoManip.Tests
 {
  public class Form1Tests
  {
   [Fact]
   public void WindowOpensAndClosesWithItsWorker()
   {
    Form1 form = new Form1();
    form.Show();
    Application.DoEvents();
    Assert.True(form.Visible);
    // Close joins the idle worker, so a worker that does not stop hangs here.
    form.Close();
    Assert.True(form.IsDisposed);
   }
  }
 }
