/*
 * Passes profile and login requests straight to the MossBA it was given, adding no checks or state
 * of its own. ConnectNormal's isPassHashed defaults to false and is passed along unchanged.
 */
using System;

namespace AldeTra
{
    public class ProfileHelper
    {
        MossBA _moss;

        public ProfileHelper(MossBA moss)
        {
            this._moss = moss;
        }

        public void UserUpdateProfile(string name, string password, int id_country, Action<GenericResponseVO> callback)
        {
            _moss.UserUpdateProfile(name, password, id_country, callback);
        }

        public void ConnectNormal(string username, string password, bool isPassHashed = false)
        {
            _moss.ConnectNormal(username, password, isPassHashed);
        }

        public void ConnectGuest()
        {
            _moss.ConnectGuest();
        }

        public void ConnectRegister(string username, string email, string password, int id_country)
        {
            _moss.ConnectRegister(username, password, email, id_country);
        }
    }
}
