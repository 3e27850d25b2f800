using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Tests
{
  public partial class StudioWindowTests
  {
    // A MySQL document from the start (File > New > New File > MySQL > SQL, New Connection to the local MariaDB):
    // Execute opens the Data view in the split beside the text, and its grid shows the rows there, with no swap of
    // the panes (the split's new group used to keep its page hidden under Mono).
    [Fact]
    public void TheDataViewShowsItsRowsBesideTheTextWithoutASwap()
    {
      using (Process studio = Start())
      {
        Click(215, 101); // File
        Xdotool("mousemove 300 124"); // New
        Thread.Sleep(1500);
        Xdotool("mousemove 500 126 mousemove 560 126 click 1"); // New File
        Thread.Sleep(4000);
        Click(375, 286); // MySQL
        Click(426, 274); // SQL
        Click(799, 632); // Create
        Thread.Sleep(6000);
        Click(232, 126); // New Connection
        Thread.Sleep(4000);
        foreach (var field in new[] { new { Y = 207, Text = "127.0.0.1" }, new { Y = 263, Text = "studio_test" }, new { Y = 291, Text = "studio_test" }, new { Y = 319, Text = "studio_test" } })
        {
          Click(576, field.Y);
          Xdotool("type --delay 50 " + field.Text);
        }
        Click(843, 204); // OK
        Thread.Sleep(6000);
        Click(639, 461); // the password warning's OK
        Click(600, 370); // into the editor
        Xdotool("type --delay 30 'SELECT seq, seq * 11 AS eleven FROM seq_1_to_9'");
        Click(710, 101); // SQL
        Click(800, 124); // Execute
        Thread.Sleep(10000);
        Assert.True(DarkPixels(342, 224, 600, 200) > 150, "no rows in the Data view's pane"); // 1 11, 2 22, ...
        studio.Kill();
        studio.WaitForExit();
      }
    }
  }
}
