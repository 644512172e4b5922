/*
 * Identifies one invoice by fphm, fpdm and xfsh for the upload-flag setters of IInvoiceStorage.
 */
namespace MelreMex.NetworkService
{
	public struct InvoiceKey
	{
		public string fphm;
		public string fpdm;
		public string xfsh;
	}
}
