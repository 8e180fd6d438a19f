namespace LANVANIA.GameServices
{
	/// <summary>
	/// Immutable result of a server operation. Status and Data are stored as given.
	/// </summary>
	public class IntermediateOpResponse<T>
	{
        /// <summary>
        /// Intermediate wrapper for ResponseParameters
        /// </summary>
        /// <param name="status">The response code received from the server</param>
        /// <param name="data">The data received from the server</param>
        public IntermediateOpResponse(ResponseCode status, T data, string errorDetails = null)
        {
            Status = status;
            Data = data;
            // ErrorDetails is never null. A missing error becomes an empty string.
            if(errorDetails != null)
            {
                ErrorDetails = errorDetails;
            }
            else
            {
                ErrorDetails = string.Empty; 
            }
                
        }
        
        /// <value>Property <c>Status</c> represents the server response to the sent operation request</value>
        public ResponseCode Status { get; private set; }
        
        /// <value>Property <c>Data</c> represents the server response data</value>
        public T Data { get; private set; }
        
        /// <value>Property <c>ErrorDetails</c> represents the error message received from the server</value>
        public string ErrorDetails { get; private set; }
    }
}
