/*
 * Simulates install progress for IProgressInfo consumers. Run starts a 100 ms DispatcherTimer
 * whose ticks raise Percentage in steps of 5 up to 100, and PropertyChanged fires for Percentage
 * and InProgress so bindings follow. InProgress is derived from Percentage, and the error, retry,
 * cancel and dump members do nothing.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Dazzle.Model
{
  public class DummyProgressInfo : IProgressInfo
  {
    public static readonly DummyProgressInfo Singleton = new DummyProgressInfo();


    double percentage;
    DispatcherTimer timer;

    public void Run()
    {
      // The timer is created once, on the dispatcher of the thread that first calls Run, and later
      // runs reuse it.
      if (timer == null)
      {
        timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromMilliseconds(100);
        timer.Tick += timer_Tick;
      }

      // Calling Run again resets progress to 1 and restarts the same timer.
      percentage = 1;
      OnPropertyChanged("Percentage");
      OnPropertyChanged("InProgress");

      timer.Start();
    }

    void timer_Tick(object sender, EventArgs e)
    {
      percentage += 5;
      // Starting at 1 and adding 5 per tick, the value reaches 101 on the 20th tick, about two
      // seconds in. It is clamped to 100, which turns InProgress false.
      if (percentage >= 100)
      {
        timer.Stop();
        percentage = 100;
        OnPropertyChanged("InProgress");
      }
      OnPropertyChanged("Percentage");
    }

    void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }

    public JobType Job
    {
      get { return JobType.Install; }
    }

    public double Percentage
    {
      get { return percentage; }
    }

    public bool InProgress
    {
      get { return Percentage < 100; }
    }

    public Model.ProgressErrorType ErrorType
    {
      get { return ProgressErrorType.None; }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public void CancelAllErrors()
    {
    }

    public void CancelAllErrorsStatusOnly()
    {
    }

    public void Retry()
    {
    }

    public void Cancel()
    {
    }

    public void DbDumpChild(XmlElement parent, string options)
    {
    }

    public void DbDumpSelf(XmlElement self, string options)
    {
    }
  }
}
