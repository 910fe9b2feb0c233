 /*
  * Exercises Form1 through its controls: the tests fill the path and size boxes, click Start, then
  * check the resized copies the form writes. PressStart waits for the run by pumping the message
  * loop until the group box is enabled again. The main test builds a temporary folder with two
  * pictures, a text file and a damaged jpg, then checks sizes and folder contents.
  */
 using System ;
 using System.Drawing ;
 using System.Drawing.Imaging ;
 using System.IO ;
 using System.Threading ;
 using System.Windows.Forms ;
 using Xunit ;

namespace PhotoManip.Tests
 {
  public class Form1Tests
  {
   private static T Find<T>(Form form, string name) where T : Control
   {
    // Searches child controls at any depth and takes the first match, so a missing name throws.
    return (T)form.Controls.Find(name, true)[0];
   }

   private static Size SizeOf(string path)
   {
    // Disposing the image releases the file, so the folder can be deleted at the end.
    using(Image img = Image.FromFile(path))
     return img.Size;
   }

   // Clicks Start and waits until the run is over and the window takes input again.
   private static void PressStart(Form form)
   {
    GroupBox box = Find<GroupBox>(form, "groupBox_All");
    Find<Button>(form, "bGo").PerformClick();
    // The click must disable input at once, before any waiting.
    Assert.False(box.Enabled);
    DateTime end = DateTime.Now.AddSeconds(30);
    while(!box.Enabled && DateTime.Now < end)
    {
     // Pumping messages lets the form re-enable the box; the loop gives up after 30 seconds.
     Application.DoEvents();
     Thread.Sleep(20);
    }
    Assert.True(box.Enabled);
   }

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

   [Fact]
   public void StartWritesResizedCopiesIntoBothSubfolders()
   {
    string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(dir);
    using(Bitmap big = new Bitmap(300, 600))
     big.Save(Path.Combine(dir, "big.jpg"), ImageFormat.Jpeg);
    using(Bitmap small = new Bitmap(60, 40))
     small.Save(Path.Combine(dir, "small.jpg"), ImageFormat.Jpeg);
    File.WriteAllText(Path.Combine(dir, "notes.txt"), "left alone");
    File.WriteAllText(Path.Combine(dir, "bad.jpg"), "not a picture");

    Form1 form = new Form1();
    form.Show();
    Find<TextBox>(form, "tbPathText").Text = dir;
    Find<TextBox>(form, "tbManipDim").Text = "150";
    Find<TextBox>(form, "tbThmbDim").Text = "100";
    // Casting the enum assumes its values match the combo's item order.
    Find<ComboBox>(form, "cbManipDim").SelectedIndex = (int)ImageDimension.height;
    Find<ComboBox>(form, "cbThmbDim").SelectedIndex = (int)ImageDimension.width;
    // PerformClick raises Click only on a button that can be selected, which needs it visible.
    Find<Button>(form, "bGo").Visible = true;
    PressStart(form);

    // Height target 150 on 300x600 scales by half, giving 75x150; width target 100 on the
    // thumbnail gives 100x200.
    Assert.Equal(new Size(75, 150), SizeOf(Path.Combine(dir, "manip", "manip_big.jpg")));
    Assert.Equal(new Size(100, 200), SizeOf(Path.Combine(dir, "thmb", "thmb_big.jpg")));
    // Already within both targets: kept at its own size.
    Assert.Equal(new Size(60, 40), SizeOf(Path.Combine(dir, "manip", "manip_small.jpg")));
    Assert.Equal(new Size(60, 40), SizeOf(Path.Combine(dir, "thmb", "thmb_small.jpg")));
    Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "manip")).Length);
    Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "thmb")).Length);
    // Two pictures, the text file, the bad jpg and two subfolders: nothing else was written.
    Assert.Equal(6, Directory.GetFileSystemEntries(dir).Length);
    Assert.Equal("left alone", File.ReadAllText(Path.Combine(dir, "notes.txt")));

    // The damaged file did not stop the worker: a second Start still writes the copies.
    Directory.Delete(Path.Combine(dir, "manip"), true);
    PressStart(form);
    form.Close();
    Assert.True(File.Exists(Path.Combine(dir, "manip", "manip_big.jpg")));
    Directory.Delete(dir, true);
   }
  }
 }
