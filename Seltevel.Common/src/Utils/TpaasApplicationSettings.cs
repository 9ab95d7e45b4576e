namespace Seltevel.Common.Utils
{
	/// <summary>
	/// Holds values only. Every property, including ConsumerKey and ConsumerSecret, is null until
	/// set, and nothing here checks them.
	/// </summary>
	public class TpaasApplicationSettings
    {	
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the consumer key.
		/// </summary>
		/// <value>The consumer key.</value>
		public string ConsumerKey { get; set; }

		/// <summary>
		/// Gets or sets the consumer secret.
		/// </summary>
		/// <value>The consumer secret.</value>
		public string ConsumerSecret { get; set; }

		/// <summary>
		/// Gets or sets the name of the app.
		/// </summary>
		/// <value>The name of the app.</value>
		public string AppName { get; set; }

		/// <summary>
		/// Gets or sets the callback URI.
		/// </summary>
		/// <value>The callback URI.</value>
		public string CallbackUri { get; set; }
    }

}
