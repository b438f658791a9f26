/*
 * Asset that stores the profile icons, each with an id, a sprite and an unlock requirement type
 * and value.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ProfileIconList", menuName = "ProfileIcons/List", order = 2)]
public class ProfileIconList : ScriptableObject
{
    public List<ProfileIconSettings> list;
}


[System.Serializable]
public class ProfileIconSettings
{
    public int id;
    public Sprite icon;
    public TipoReqIcon req;
    public int valor_req;
}
