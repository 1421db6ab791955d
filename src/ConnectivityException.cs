/*
 * Exception for an unreachable network, carrying either a default message or one supplied by the
 * caller.
 */
namespace GoogleFiMag
{
#pragma warning disable 1591
    public class ConnectivityException : System.Exception
    {
    	public ConnectivityException() : base("No Internet Connection")
        {
         
        }
    	
        public ConnectivityException(string Message) : base(Message)
        {
        }

    }
#pragma warning restore 1591

}
