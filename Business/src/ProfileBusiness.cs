/*
 * Passes profile reads and writes straight through to an IProfileData store. The parameterless
 * constructor uses ProfileData, and the other hands the given store to the base class.
 * GetInformation returns whatever the store returns, replacing the object it first creates.
 */
using Business.DataAccess.Interfaces;
using Business.DataAccess;
using Entity;

namespace Business
{
    public class ProfileBusiness : Business<ProfileInfo, IProfileData>
    {
        public ProfileBusiness() : base()
        {
            this.bk = new ProfileData();
        }
        
        public ProfileBusiness(IProfileData data) : base(data) { }

        public override ProfileInfo GetInformation()
        {
            ProfileInfo information = new ProfileInfo();
            information = bk.GetInformation();
            return information;
        }

        public string GetProfileValue(string key)
        {
            return bk.GetProfileValue(key);
        }

        public void SetProfileValue(string key, string value)
        {
            bk.SetProfileValue(key, value);
        }

        public void SaveProfileInfo(ProfileInfo profile)
        {
            bk.SaveProfileInfo(profile);
        }
    }
}
