/*
 * Only stores two assignable object references; its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ataques : MonoBehaviour {
    public GameObject normal;
    public GameObject special;

    void Start() {
    }

    void Update() {
    }
}
