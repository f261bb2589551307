/*
 * Checks that each ControlPanel.Tracer.WriteLine call adds one line to
 * Receiver_ControlPanel.cdf.log in the temp folder, with composite-format arguments filled in.
 */
using System.IO;
using Xunit;

namespace Dazzle.Tests
{
  public class ControlPanelTests
  {
    [Fact]
    public void TraceLinesReachTheTraceFile()
    {
      var file = Path.Combine(Path.GetTempPath(), "Receiver_ControlPanel.cdf.log");
      // The file is deleted first so the count of two covers only this test's lines; File.Delete
      // does not throw when the file is absent.
      File.Delete(file);

      ControlPanel.Tracer.WriteLine("panel opened");
      ControlPanel.Tracer.WriteLine("setting {0} = {1}", "Proxy", 3);

      var lines = File.ReadAllLines(file);
      Assert.Equal(2, lines.Length);
      Assert.EndsWith("{94ba1431-769b-4821-b8f8-f08a56b004c7} panel opened", lines[0]);
      Assert.EndsWith("setting Proxy = 3", lines[1]);
    }
  }
}
