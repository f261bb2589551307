/*
 * Exception carrying a retry delay and key, with Message built from those two fields.
 */
using System;

namespace Dazzle.Model
{
  public class RetryException : Exception
  {
    public TimeSpan retrySpan;
    public string retryKey;

    public override string Message
    {
      get
      {
        return String.Format("RetryException retrySpan={0}, retryKey={1}", retrySpan, retryKey);
      }
    }
  }
}
