/*
 * Models a closed set of log record categories as eight shared instances, each holding an integer
 * index. ToString turns that index into an eight-character code string, which is the form callers
 * get when they format an instance. Because instances can only be created inside the class,
 * callers compare and pass these fixed objects rather than raw codes.
 */
namespace DalmeVel.Services
{
    public class LogRecordTypeCode
    {
        /// <summary>
        /// Equals is not overridden, so two references match only when they are the same static
        /// instance.
        /// </summary>
        public static readonly LogRecordTypeCode LoginCode = new LogRecordTypeCode(0);

        public static readonly LogRecordTypeCode NetworkCode = new LogRecordTypeCode(1);

        public static readonly LogRecordTypeCode ApplicationCrashCode = new LogRecordTypeCode(2);

        public static readonly LogRecordTypeCode ServiceExceptionCode = new LogRecordTypeCode(3);

        public static readonly LogRecordTypeCode InnerErrorCode = new LogRecordTypeCode(4);

        public static readonly LogRecordTypeCode ImportSoftwareCode = new LogRecordTypeCode(5);

        public static readonly LogRecordTypeCode InvoiveExtractionErrorCode = new LogRecordTypeCode(6);

        public static readonly LogRecordTypeCode DzswjLogonCode = new LogRecordTypeCode(7);

        /// <summary>
        /// The code strings are declared in a different order from the indices; the switch in
        /// ToString alone pairs each index with its string.
        /// </summary>
        private static readonly string LOGIN_CODE = "01010001";
        private static readonly string IMPORT_SOFTWARE_CODE = "01010002";
        private static readonly string NETWORK_CODE = "02010001";
        private static readonly string APPLICATION_CRASH_CODE = "03010000";
        private static readonly string SERVICE_EXCEPTION_CODE = "03020000";
        private static readonly string INNER_ERROR_CODE = "03030000";
        private static readonly string INVOICE_EXTRACTION_ERROR_CODE = "03030001";
        private static readonly string DZSWJ_LOGON_CODE = "01010004";

        private int type;

        /// <summary>
        /// Being private, this constructor limits instances to the eight static fields above.
        /// </summary>
        private LogRecordTypeCode(int type)
        {
            this.type = type;
        }

        public override string ToString()
        {
            switch (type)
            {
                case 0:
                    return LOGIN_CODE;
                case 1:
                    return NETWORK_CODE;
                case 2:
                    return APPLICATION_CRASH_CODE;
                case 3:
                    return SERVICE_EXCEPTION_CODE;
                case 4:
                    return INNER_ERROR_CODE;
                case 5:
                    return IMPORT_SOFTWARE_CODE;
                case 6:
                    return INVOICE_EXTRACTION_ERROR_CODE;
                case 7:
                    return DZSWJ_LOGON_CODE;
            }
            // Any index outside 0 to 7 falls through to an empty string, which none of the eight
            // instances reach.
            return string.Empty;
        }
    }
}
