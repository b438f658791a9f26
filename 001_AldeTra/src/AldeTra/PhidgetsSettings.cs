/*
 * Holds board address, port, reconnect time and minimum values as component fields.
 */
using System;
using UnityEngine;

namespace AldeTra
{
    [Serializable]
    public class PhidgetsSettings : MonoBehaviour
    {
        public string BoardIp;
        public int BoardPort;
        public float ReconnectTime;
        public int[] MinValues;

    }

}
