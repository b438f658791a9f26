
/*
 * Turns Unity floats into the integers MossBA sends. The x and z positions are multiplied by
 * StepScale (1000) and rounded, while the y rotation in degrees is only rounded; the height
 * coordinate is never sent. Each method forwards at once to the matching MossBA call, and the
 * helper keeps no state beyond the scale.
 */
namespace AldeTra
{
    using System;
    using UnityEngine;

    public class GameHelper
    {
        private MossBA _moss;
        /// <summary>
        /// Positions keep three decimal places: x = 3.14159 becomes 3141.59 and is rounded to 3142.
        /// </summary>
        float _stepScale = 1000f;

        public GameHelper(MossBA moss)
        {
            _moss = moss;
        }

        public float StepScale
        {
            get { return _stepScale; }
        }

        public void SendPlayerPosition(float pX, float pZ, float rY)
        {
            // Math.Round rounds exact halves to the even number, so a rotation of 0.5 degrees goes
            // to 0 and 1.5 goes to 2.
            _moss.PlayerSendPosition((int)Math.Round(pX * StepScale), (int)Math.Round(pZ * StepScale),
                (int)Math.Round(rY));
        }

        /// <summary>
        /// Only rotation.eulerAngles.y is used. Unity reports it in the range 0 to 360, so a yaw of
        /// 359.6 rounds to 360 rather than to 0.
        /// </summary>
        public void SendPlayerPosition(Vector3 position, Quaternion rotation)
        {
            _moss.PlayerSendPosition((int)Math.Round(position.x * StepScale), (int)Math.Round(position.z * StepScale),
                (int)Math.Round(rotation.eulerAngles.y));
        }

        public void PlayerShoot(int bulletID, int bulletType, float pX, float pZ, float rY, float pEndX, float pEndZ)
        {
            _moss.PlayerShoot(bulletID, bulletType, (int)Math.Round(pX * StepScale), (int)Math.Round(pZ * StepScale),
                (int)Math.Round(rY), (int)Math.Round(pEndX * StepScale), (int)Math.Round(pEndZ * StepScale));
        }

        /// <summary>
        /// Same conversion as the float overload, reading x and z from the vectors and taking the y
        /// Euler angle as given rather than from a Quaternion.
        /// </summary>
        public void PlayerShoot(int bulletID, int projectileType, Vector3 position, Vector3 eulerRotation, Vector3 end_pos)
        {
            _moss.PlayerShoot(bulletID, projectileType, (int)Math.Round(position.x * StepScale),
                (int)Math.Round(position.z * StepScale),
                (int)Math.Round(eulerRotation.y), (int)Math.Round(end_pos.x * StepScale), (int)Math.Round(end_pos.z * StepScale));
        }

        public void PlayerSpecial(int bulletID, int projectileType, Vector3 position, Vector3 eulerRotation, Vector3 end_pos)
        {
            _moss.PlayerSpecial(bulletID, projectileType, (int)Math.Round(position.x * StepScale),
                (int)Math.Round(position.z * StepScale),
                (int)Math.Round(eulerRotation.y), (int)Math.Round(end_pos.x * StepScale), (int)Math.Round(end_pos.z * StepScale));
        }

        public void BulletHitPlayer(int bulletID, long playerID, long playerHitID, float pX, float pZ, bool special)
        {
            // The flag goes out as an int: 1 for a special hit, 0 otherwise.
            int sp = 0;
            if (special)
                sp = 1;

            _moss.BulletHitPlayer(bulletID, playerID, playerHitID, (int)Math.Round(pX * StepScale), (int)Math.Round(pZ * StepScale), sp);
        }

        public void GetUsers()
        {
            // Uses the room from Core.main.moss rather than the _moss given to this helper; asks for
            // every user of the room (no limit, first page, any availability, no search).
            _moss.GetUsers(Core.main.moss.GetMySelf.room, 0, 0, -1, null);
        }

        public void PlayerDie()
        {
            _moss.PlayerDie();
        }
    }
}
