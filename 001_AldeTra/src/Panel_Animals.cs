using UnityEngine;
using AldeTra;

/// <summary>
/// Fills the scroll view with one button per creature, indexed to match the player's animals list.
/// </summary>
public class Panel_Animals : MonoBehaviour
{
	// --------------------------------------------------------------------------------------------------------------
	// Referencias Prefabs
	public GameObject prefab_btn;			// Prefab para o Btn_Animal

	// --------------------------------------------------------------------------------------------------------------
	// Referencias
	public GameObject content;				// Conteudo ScrollView

	public bool training;
	
	// --------------------------------------------------------------------------------------------------------------
	void Start()
	{
	}

	void Update()
	{
	}

	public void Training()
	{
		// SetPainel reads training while building the buttons, so the flag is set before the
		// build.
		training = true;
		SetPainel(true);
	}

	public void SetPainel(bool game)
	{
		foreach (Transform t in content.transform) { Destroy(t.gameObject); }
		// Loops over animalStats but indexes animals, so animals needs at least as many entries as
		// animalStats.
		for (int i = 0; i < Core.main.player.animalStats.Count; i++) {
			GameObject go_btn = Instantiate(prefab_btn, content.transform, false);
			go_btn.GetComponent<Btn_Animal>().SetAnimal(Core.main.player.animals[i], i, !game, true, training);
		}
	}
}
