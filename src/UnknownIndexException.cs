namespace GoogleFiMag
{
    /// <summary>
    /// Exception for bad indexes
    /// </summary>
    public class UnknownIndexException : System.Exception
    {
   
    	/// <summary>
    	/// The rejected symbol, kept apart from Message, which is always "Unknown Index".
    	/// </summary>
    	string index;
    	
        public UnknownIndexException() : base("Unknown Index")
        {
        	index="Unknown";
        }

        /// <param name="index_">the unknown index we've got</param>
        public UnknownIndexException(string index_) : base("Unknown Index")
        {
        	index=index_;
        }
        
        /// <summary>
        /// Message and symbol joined with a space, for example "Unknown Index XYZ".
        /// </summary>
        public string getError()
        {
        	return Message+" "+index;
        }
        
    }

}
