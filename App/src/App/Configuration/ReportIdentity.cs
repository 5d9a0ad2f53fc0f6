/*
 * Report that can be matched against another by key through IsSameKeyAs, not by reference.
 */
namespace App.Configuration
{
	public abstract class ReportIdentity : ReportBase
	{
		public abstract bool IsSameKeyAs(ReportIdentity other);

		protected ReportIdentity()
		{
		}
	}
}
