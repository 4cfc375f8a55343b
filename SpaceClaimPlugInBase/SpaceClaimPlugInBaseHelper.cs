/*
 * Routes error text through a callback supplied by the host, which decides how messages appear;
 * the version check succeeds only when the named API assembly loads.
 */
using System;
using SpaceClaimPlugInBase.Properties;
using System.Reflection;

namespace SpaceClaimPlugInBase
{
  public delegate void DisplayErrorMessage(string message);

  public sealed class SpaceClaimPlugInBaseHelper
  {
    #region Private fields
    private readonly DisplayErrorMessage displayErrorMessage;
    #endregion

    #region Class constructors
    /// <summary>
    /// A helper class for initialin the plugin, displaying errors and the like
    /// </summary>
    /// <param name="displayErrorMessage">The method to display error messages</param>
    public SpaceClaimPlugInBaseHelper(DisplayErrorMessage displayErrorMessage)
    {
      this.displayErrorMessage = displayErrorMessage;
    }
    #endregion

    #region Public methods
    public bool CheckSpaceClaimApiVersion()
    {
      try
      {
        Assembly spaceClaimApiAssembly =
          Assembly.Load("SpaceClaim.Api.V9, Version=9.2.0.0, Culture=neutral, PublicKeyToken=7210645d4d5e3a39");
        if (spaceClaimApiAssembly != null)
        {
          return true;
        }
      }
      catch (Exception)
      {
        // Any load failure, such as a missing or mismatched assembly, goes to the callback and
        // then falls through to return false.
        displayErrorMessage(Resources.SpaceClaim2012NotFound);
      }
      return false;
    }

    public void DisplayError(Exception e)
    {
      displayErrorMessage(e.Message);
    }

    private string BuildMessage( Exception e )
    {
      string message = String.Empty;

      Exception exception = e;
      // Appends each message and its stack trace down the InnerException chain with no separator,
      // stopping at the chain's end or on returning to the first exception.
      while ( exception != null )
      {
        message += exception.Message;
        message += exception.StackTrace;

        exception = exception.InnerException;
        if ( exception == e )
          break;
      }

      return message;
    }
    #endregion
  }
}
