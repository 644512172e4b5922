namespace MelreMex.Model
{
    /// <summary>
    /// Class UserInfo.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Gets or sets the login name.
        /// </summary>
        /// <value>The login name.</value>
        public string LoginName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the last date.
        /// </summary>
        /// <value>The last date.</value>
        public string LastDate { get; set; }

        /// <summary>
        /// Gets or sets the is first extraction.
        /// </summary>
        /// <value>The is first extraction.</value>
        public string IsFirstExtraction { get; set; }

        /// <summary>
        /// Gets or sets the is installed invoice extraction.
        /// </summary>
        /// <value>The is installed invoice extraction.</value>
        public string IsInstalledInvoiceExtraction { get; set; }
    }
}
