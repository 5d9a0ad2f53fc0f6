/*
 * Pairs a department id with a Rights_t built from three flags; both properties are get-only and
 * set once in the constructor.
 */
namespace LorvaTro.DAO
{
    internal class DepartmentRights
	{
		public int DepartmentID { get; }
		public Rights_t Rights { get; }

		public DepartmentRights(int departmentId, bool allowPassing, bool allowAdjustCounter, bool administerUsers)
		{
			DepartmentID = departmentId;
			Rights = new Rights_t
			{
				adjustCounter = allowAdjustCounter,
				allowPassing = allowPassing,
				administerUsers = administerUsers
			};
		}
	}
}
