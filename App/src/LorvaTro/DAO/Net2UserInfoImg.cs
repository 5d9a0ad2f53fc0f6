/*
 * Extends Net2UserInfo with an Image string; the user id goes to the base constructor.
 */
using Net2Base.DAO;

namespace LorvaTro.DAO
{
    public class Net2UserInfoImg : Net2UserInfo
	{
		public string Image { get; set; }

		public Net2UserInfoImg(int userId)
			: base(userId)
		{
		}
	}
}
