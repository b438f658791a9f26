/*
 * Drives the detail panel for one selected animal, showing its level, token bar, three upgradeable
 * stats and their costs, and handling paid upgrades and skin browsing. SetPanel stores the animal
 * index and rebuilds the panel. AtualizarValores reads the player's data through Core.main.player
 * and Manager.manager, and caches the costs. TestarCustos then colours the buttons from those
 * cached costs. Upgrade takes two taps on the same button: the first previews the gain, the second
 * sends the request through Core.main.moss. CallbackUpgradeAnimal then receives the reply, and
 * UpgradeSucess applies the change to the local player data.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AldeTra;

/// <summary>
/// Upgrade indices used throughout the class: 0 is health (vida), 1 is attack, 2 is special and 3
/// is the animal's level-up.
/// </summary>
public class Panel_Animal : MonoBehaviour
{
	public TextMeshProUGUI txt_nome;        // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_raridade;    // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_skin_gems, txt_gold;
	public TextMeshProUGUI txt_vida;        // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_attack;      // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_special;     // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_custo_vida;  // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_custo_attack;// --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_custo_special;// --        <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_nivel;       // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_xp;          // --         <-- Campo REFERENCIE ------------------
	public TextMeshProUGUI txt_lvl_vida, txt_lvl_attack, txt_lvl_special;
	public TextMeshProUGUI txt_upgrade;
	public Image img_nivel;                 // --         <-- Campo REFERENCIE ------------------
	public Image img_barra;
	public Image btn_levelUp;
	public GameObject content_animal;
	public GameObject panel_desc;
	public Text txt_desc;
	GameObject animal;
	public Animator anim_animal;
	public Color cor_barra;
	public GameObject glow;
	public Image[] btns_upgrade;
	/// <summary>
	/// By use in this class, index 0 marks an unavailable button and index 1 an affordable one.
	/// Index 2 marks the button chosen by a first tap, and Upgrade checks for it before sending the
	/// request.
	/// </summary>
	public Sprite[] btns;			// Array de imagens para obter o estado em que os botões se encontram ( Ativo, Desativado ou Premium )
	
	/// <summary>
	/// Cached by AtualizarValores for the current level and upgrade counts. TestarCurrencyUpgrade
	/// compares against the three stat costs, and UpgradeSucess deducts these values, so they must
	/// be refreshed whenever id changes.
	/// </summary>
	public int custo_gold, custo_tokens, custo_vida, custo_attack, custo_special;
	int id;				// Variável para registar o ID da Animal selecionada no momento
	public Raridade raridade;
	public GameObject panel_stats, panel_skins, prefab_skin_btn, skin_content;

	/// <summary>
	/// Static handle set in Start, so other scripts can reach the single panel instance, for
	/// example to deliver CallbackUpgradeAnimal.
	/// </summary>
	public static Panel_Animal panel_animal;
	/// <summary>
	/// Upgrade index sent to the server on the second tap. UpgradeSucess reads it to know which
	/// change to apply locally.
	/// </summary>
	private int upgrade_pedido;
	/// <summary>
	/// -1 means no upgrade is previewed. SetPanel and UpgradeSucess reset it so the next tap starts
	/// a fresh preview.
	/// </summary>
	public int upgrade_selec = -1;					// Qual Upgrade esta a ser usado no momento.
	/// <summary>
	/// True while the description panel is open. Info toggles it and SetPanel forces it false.
	/// </summary>
	public bool info;
	// -----------------------------------------------------------------------------------------------------------



	void Start() {
		panel_animal    = this; 	// Assim podemos invocar o "SetPanel" de outras Scripts
	}

	void Update() {

	}

	// ---------------------------------------------------------------------------------------------------------------------------------
	// --------------------------------------------------- FUNÇÕES : PRINCIPAIS ---------------------------------------------------
	// Esta função é chamada sempre que outra Script invoca o metodo SetPainel, isto serve para quando é premido um dos animais no
	// Menu "Selecionar Animal", para alem disso tambem passamos o "ID" e o "Nome" por serem requisitos para algumas funções neste script.
	// Destruimos a Model anterior e criamos a nova model baseada no ID e na skin selecionada.
	public void SetPanel(int id, string nome, Raridade raridade) {
		this.id = id;			// Colocar o ID na memória para pode serr usado noutras funções.
		txt_nome.text = nome;
		this.raridade = raridade;
		upgrade_selec = -1;
		// Jumps straight to the end of the close animation (normalized time 1), so the description
		// shows as closed at once instead of animating shut.
		panel_desc.GetComponent<Animator>().Play("Fechar", 0, 1f);
		info = false;

		// Backgrounds are indexed one past the rarity value, while the text colour and level
		// sprite arrays below use the rarity value directly.
		UIManager.manager.background.sprite = UIManager.manager.playerSettings.fundos[(int)raridade + 1];
		txt_raridade.text = raridade.ToString();
		txt_raridade.color = UIManager.manager.playerSettings.cor_txt_rarity[(int)raridade];
		img_nivel.sprite = UIManager.manager.playerSettings.lvl_rarity[(int)raridade];
		txt_desc.text = UIManager.manager.playerSettings.desc_animals[id];
		if(animal != null) { Destroy( animal ); }	// Destruir a Animal atual exibida no painel.
		// AtualizarValores must run before TestarCustos, because TestarCustos reads the custo_*
		// fields that AtualizarValores fills.
		AtualizarValores();
		TestarCustos();
		// The model is built from the animal's currently selected skin and parented without
		// keeping world position, so it sits in content_animal's local space.
		animal = Instantiate(Core.main.moss.GetSkinModel(Core.main.player.animals[id].selec_skin, id), content_animal.transform, false);
		animal.GetComponent<MudarOutline>().OutlineFino();
		// Holds the upgrade animation on its first frame with speed 0. UpgradeSucess later sets
		// speed to 1 to play it.
		anim_animal.Play("UpgradeAnimal", 0, 0);
		anim_animal.speed = 0;
	}

	/// <summary>
	/// Refreshes every label from the player's data for the current id, and recomputes the cached
	/// costs for the next TestarCustos or UpgradeSucess.
	/// </summary>
	public void AtualizarValores() {
		txt_nivel.text = Core.main.player.animals[id].level + string.Empty;
		txt_xp.text = Core.main.player.animals[id].tokens + "/" + Manager.manager.GetTokensReq(Core.main.player.animals[id].level);
		// Example: 30 tokens with 50 required gives a fill of 0.6. Once tokens reach the
		// requirement the fill is 1 or more and the bar turns green.
		img_barra.fillAmount = (float)Core.main.player.animals[id].tokens / (float)Manager.manager.GetTokensReq(Core.main.player.animals[id].level);
		if(img_barra.fillAmount >= 1) {
			img_barra.color = new Color32(40, 255, 40, 180);
		} else { if (img_barra.color != cor_barra) { img_barra.color = cor_barra; } }
		

		// Upgrade counts start at 0, so an unupgraded stat shows "LV. 1".
		txt_lvl_vida.text = "LV. " + (Core.main.player.animals[id].upgrade_vida + 1);
		txt_lvl_attack.text = "LV. " + (Core.main.player.animals[id].upgrade_attack + 1);
		txt_lvl_special.text = "LV. " + (Core.main.player.animals[id].upgrade_special + 1);

		// Clears any "+gain" suffix left on the LerpText components by a preview in Upgrade, so
		// the plain values below are not decorated.
		txt_vida.GetComponent<LerpText>().SetSuffix(string.Empty);
		txt_attack.GetComponent<LerpText>().SetSuffix(string.Empty);
		txt_special.GetComponent<LerpText>().SetSuffix(string.Empty);

		txt_vida.text = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida) + string.Empty;
		int dano = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack);
		txt_attack.text = dano + string.Empty;
		// Multi-hit animals get " xN" appended. For example, damage 40 with damage_count 3 shows
		// "40 x3".
		if (Core.main.player.animalStats[id].damage_count > 1){ txt_attack.text = dano + " x" + Core.main.player.animalStats[id].damage_count; }

		int special = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special);
		txt_special.text = special + string.Empty;
		if (Core.main.player.animalStats[id].special_count > 1) { txt_special.text = special + " x" + Core.main.player.animalStats[id].special_count; }
		
		txt_upgrade.text = "UPGRADE TO LEVEL " + (Core.main.player.animals[id].level + 1);
		// Costs depend only on the current level or upgrade count, so they must be recomputed
		// after any of those change.
		custo_gold = Manager.manager.GetCustoLevelUp(Core.main.player.animals[id].level);
		custo_vida = Manager.manager.GetCustoupgrade(Core.main.player.animals[id].upgrade_vida);
		custo_attack = Manager.manager.GetCustoupgrade(Core.main.player.animals[id].upgrade_attack);
		custo_special = Manager.manager.GetCustoupgrade(Core.main.player.animals[id].upgrade_special);
		custo_tokens = Manager.manager.GetTokensReq(Core.main.player.animals[id].level);
	}

	/// <summary>
	/// Sets the cost labels and button sprites from TestarCurrencyUpgrade without notifications.
	/// Red text marks missing currency, and sprite 0 marks any blocking reason.
	/// </summary>
	public void TestarCustos() {
		txt_gold.text = "<sprite=0>" + custo_gold;
		if (TestarCurrencyUpgrade(3) == CurrencyTeste.Ok) { txt_gold.color = Color.white; btn_levelUp.sprite = btns[1]; }
		if (TestarCurrencyUpgrade(3) == CurrencyTeste.XP) { btn_levelUp.sprite = btns[0]; }
		if (TestarCurrencyUpgrade(3) == CurrencyTeste.Currency) { txt_gold.color = Color.red; btn_levelUp.sprite = btns[0]; }
		txt_custo_vida.text = "<sprite=4>" + custo_vida + string.Empty;
		if (TestarCurrencyUpgrade(0) == CurrencyTeste.Ok) { txt_custo_vida.color = Color.white; btns_upgrade[0].sprite = btns[1]; }
		if (TestarCurrencyUpgrade(0) == CurrencyTeste.Nivel) { btns_upgrade[0].sprite = btns[0]; }
		if (TestarCurrencyUpgrade(0) == CurrencyTeste.Currency) { btns_upgrade[0].sprite = btns[0]; txt_custo_vida.color = Color.red; }
		txt_custo_attack.text = "<sprite=3>" + custo_attack;
		if (TestarCurrencyUpgrade(1) == CurrencyTeste.Ok) { txt_custo_attack.color = Color.white; btns_upgrade[1].sprite = btns[1]; }
		if (TestarCurrencyUpgrade(1) == CurrencyTeste.Nivel) { btns_upgrade[1].sprite = btns[0]; }
		if (TestarCurrencyUpgrade(1) == CurrencyTeste.Currency) { btns_upgrade[1].sprite = btns[0]; txt_custo_attack.color = Color.red; }
		txt_custo_special.text = "<sprite=2>" + custo_special;
		if (TestarCurrencyUpgrade(2) == CurrencyTeste.Ok) { txt_custo_special.color = Color.white; btns_upgrade[2].sprite = btns[1]; }
		if (TestarCurrencyUpgrade(2) == CurrencyTeste.Nivel) { btns_upgrade[2].sprite = btns[0]; }
		if (TestarCurrencyUpgrade(2) == CurrencyTeste.Currency) { btns_upgrade[2].sprite = btns[0]; txt_custo_special.color = Color.red; }
	}

	/// <summary>
	/// Reasons an upgrade can be refused. Nivel is only returned for the three stat upgrades and XP
	/// only for the level-up.
	/// </summary>
	public enum CurrencyTeste { Ok, Currency, Nivel, XP}
	/// <summary>
	/// Currency is checked before level for stats, and tokens before credits for the level-up, so
	/// only the first failing condition is reported. When ativo is true, a red notification
	/// explains the refusal. Any index outside 0–3 falls through to Currency.
	/// </summary>
	public CurrencyTeste TestarCurrencyUpgrade(int i, bool ativo = false) {
		switch (i) {
			case 0:
				// VIDA
				if (Core.main.player.currency_vida >= custo_vida) {
					// A stat can be upgraded only while level minus 1 exceeds its upgrade count.
					// At level 3 with upgrade_vida 1 this gives 2 > 1, which is Ok. With
					// upgrade_vida 2 it gives 2 > 2, which is Nivel, and the message asks for
					// level 4 (2 + 2).
					if(Core.main.player.animals[id].level - 1 > Core.main.player.animals[id].upgrade_vida) {
						return CurrencyTeste.Ok;
					} else {
						if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Upgrade Requires Animal Level " + (Core.main.player.animals[id].upgrade_vida + 2) + "."); }
						return CurrencyTeste.Nivel;
					}
				} else {
					if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Insufficient Funds."); }
					return CurrencyTeste.Currency;
				}
			case 1:
				// ATAQUE
				if(Core.main.player.currency_attack >= custo_attack) {
					if(Core.main.player.animals[id].level - 1 > Core.main.player.animals[id].upgrade_attack) {
						return CurrencyTeste.Ok;
					} else {
						if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Upgrade Requires Animal Level " + (Core.main.player.animals[id].upgrade_attack + 2) + "."); }
						return CurrencyTeste.Nivel;
					}
				} else {
					if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Insufficient Funds."); }
					return CurrencyTeste.Currency;
				}
			case 2:
				// SPECIAL
				if (Core.main.player.currency_special >= custo_special) {
					if (Core.main.player.animals[id].level - 1 > Core.main.player.animals[id].upgrade_special) {
						return CurrencyTeste.Ok;
					} else {
						if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Upgrade Requires Animal Level " + (Core.main.player.animals[id].upgrade_special + 2) + "."); }
						return CurrencyTeste.Nivel;
					}
				} else {
					if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Insufficient Funds."); }
					return CurrencyTeste.Currency;
				}
			case 3:
				// LEVEL UP ANIMAL
				if (Core.main.player.animals[id].tokens >= Manager.manager.GetTokensReq(Core.main.player.animals[id].level)) {
					if (Core.main.player.credits >= Manager.manager.GetCustoLevelUp(Core.main.player.animals[id].level)) {
						return CurrencyTeste.Ok;
					} else {
						if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Insufficient Funds."); }
						return CurrencyTeste.Currency;
					}
				} else {
					if (ativo) { UIManager.manager.CriarNotification("<color=#ff0000>Insufficient XP."); }
					return CurrencyTeste.XP;
				}
		}
		return CurrencyTeste.Currency;
	}

	/// <summary>
	/// The first tap on a button whose index differs from upgrade_selec validates it with
	/// notifications and shows the projected gain. A second tap on the same index, while its sprite
	/// still marks it as chosen, sends the upgrade request.
	/// </summary>
	public void Upgrade(int i) {
		AudioManager.audio.PlaySoundAbrir();
		if (upgrade_selec != i) {
			// A failed check leaves upgrade_selec and the labels unchanged, so an earlier preview
			// on another button stays on screen.
			if (TestarCurrencyUpgrade(i, true) == CurrencyTeste.Ok) {
				// Refreshing first wipes any preview and selected sprite from a previously chosen
				// button before this one is marked.
				AtualizarValores();
				TestarCustos();
				upgrade_selec = i;
				// Set after TestarCustos, which would otherwise overwrite it. The second tap
				// checks for this exact sprite.
				btns_upgrade[i].sprite = btns[2];
				int valora = 0, valorp = 0;
				if (i == 0) {
					 valora = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida);
					 valorp = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida + 1);
					// Example: current health 120 and next-upgrade health 132 shows "120 +12" in
					// green. The same suffix goes to LerpText so its animation keeps it.
					txt_vida.text = valora + " <color=#00ff00>+" + (valorp - valora);
					txt_vida.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (valorp - valora));
				}
				if (i == 1) {
					valora = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack);
					valorp = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack + 1);
					txt_attack.text = valora + " <color=#00ff00>+" + (valorp - valora);
					txt_attack.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (valorp - valora));
					if (Core.main.player.animalStats[id].damage_count > 1) { 
						txt_attack.text = valora + " <color=#00ff00>+" + (valorp - valora) + "</color> x" + Core.main.player.animalStats[id].damage_count;
						txt_attack.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (valorp - valora) + "</color> x" + Core.main.player.animalStats[id].damage_count);
					}
				}
				if (i == 2) {
					valora = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special);
					valorp = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special + 1);
					txt_special.text = valora + " <color=#00ff00>+" + (valorp - valora);
					txt_special.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (valorp - valora));
					if (Core.main.player.animalStats[id].special_count > 1) {
						txt_special.text = valora + " <color=#00ff00>+" + (valorp - valora) + "</color> x" + Core.main.player.animalStats[id].special_count;
						txt_special.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (valorp - valora) + "</color> x" + Core.main.player.animalStats[id].special_count);
					}
				}
				// The level-up preview compares every stat at level and level + 1 with the upgrade
				// counts unchanged, so all three labels show a gain.
				if (i == 3) {
					int vida = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida);
					int dano = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack);
					int special = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special);
					int vida_prox = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level + 1, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida);
					int dano_prox = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level + 1, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack);
					int special_prox = Manager.manager.GetStatAnimal(Core.main.player.animals[id].level + 1, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special);
					txt_vida.text = vida + " <color=#00ff00>+" + (vida_prox - vida);
					txt_vida.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (vida_prox - vida));
					txt_attack.text = dano + " <color=#00ff00>+" + (dano_prox - dano);
					txt_attack.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (dano_prox - dano));
					txt_special.text = special + " <color=#00ff00>+" + (special_prox - special);
					txt_special.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (special_prox - special));
					if (Core.main.player.animalStats[id].damage_count > 1) {
						txt_attack.text = dano + " <color=#00ff00>+" + (dano_prox - dano) + "</color> x" + Core.main.player.animalStats[id].damage_count;
						txt_attack.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (dano_prox - dano) + "</color> x" + Core.main.player.animalStats[id].damage_count);
					}
					if (Core.main.player.animalStats[id].special_count > 1) {
						txt_special.text = special + " <color=#00ff00>+" + (special_prox - special) + "</color> x" + Core.main.player.animalStats[id].special_count;
						txt_special.GetComponent<LerpText>().SetSuffix(" <color=#00ff00>+" + (special_prox - special) + "</color> x" + Core.main.player.animalStats[id].special_count);
					}
				}
			}
		} else {
			// The request only goes out if the button still shows the chosen sprite. TestarCustos
			// redraws that sprite when it runs.
			if(btns_upgrade[i].sprite == btns[2]) {
				// Only the server request is sent here. Local data is changed later in
				// UpgradeSucess, once CallbackUpgradeAnimal reports success.
				Core.main.moss.UpgradeAnimal(i, id);
				upgrade_pedido = i;
			}
		}
	}

	public void DesativarGlow() {
		glow.SetActive(false);
	}

	/// <summary>
	/// The string "1" means success. Any other reply only shows a failure notification and leaves
	/// the player data untouched.
	/// </summary>
	public void CallbackUpgradeAnimal(string msg) {
		if (msg == "1") {
			// Sucess
			UIManager.manager.CriarNotification("<color=#00ff00>Upgrade Successful!");
			UpgradeSucess();
			Core.Instance.loading.SetActive(false);
		} else {
			UIManager.manager.CriarNotification("<color=#ff0000>Upgrade failed... Check connection");
		}
	}

	/// <summary>
	/// Applies the confirmed upgrade to local data, animates the changed stats from old to new
	/// value, refreshes dependent panels and plays the upgrade effects.
	/// </summary>
	public void UpgradeSucess() {
		if(upgrade_pedido  == 0) {
			Core.main.player.animals[id].upgrade_vida++;
			// The cost subtracted is the cached value for the pre-upgrade count. It is still valid
			// here because AtualizarValores, which recomputes it, runs on the next line.
			Core.main.player.currency_vida -= custo_vida;
			AtualizarValores();
			// Animates from the stat at the previous upgrade count (count minus 1 after the
			// increment) to the new one.
			txt_vida.GetComponent<LerpText>().SetLerp(Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida - 1), Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida), 0);
		} if (upgrade_pedido == 1) {
			Core.main.player.animals[id].upgrade_attack++;
			Core.main.player.currency_attack -= custo_attack;
			AtualizarValores();
			txt_attack.GetComponent<LerpText>().SetLerp(Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack - 1), Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack), 0);
			if (Core.main.player.animalStats[id].damage_count > 1) {
				// AtualizarValores cleared the suffix, so multi-hit animals need " xN" restored
				// for the animated value.
				txt_attack.GetComponent<LerpText>().SetSuffix(" x" + Core.main.player.animalStats[id].damage_count);
			}
		} if (upgrade_pedido == 2) {
			Core.main.player.animals[id].upgrade_special++;
			Core.main.player.currency_special -= custo_special;
			AtualizarValores();
			txt_special.GetComponent<LerpText>().SetLerp(Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special - 1), Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special), 0);
			if (Core.main.player.animalStats[id].special_count > 1) {
				txt_special.GetComponent<LerpText>().SetSuffix(" x" + Core.main.player.animalStats[id].special_count);
			}
		} if (upgrade_pedido == 3) {
			// Gold and tokens are deducted using the costs cached for the old level, before
			// level++ makes AtualizarValores recompute them for the new level.
			Core.main.player.credits -= custo_gold;
			Core.main.player.animals[id].tokens -= custo_tokens;
			Core.main.player.animals[id].level++;
			AtualizarValores();
			// Each stat animates from its value at the old level (level minus 1 after the
			// increment) to the new level, with upgrade counts unchanged.
			txt_vida.GetComponent<LerpText>().SetLerp(Manager.manager.GetStatAnimal(Core.main.player.animals[id].level - 1, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida), Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].vida, Core.main.player.animals[id].upgrade_vida), 0);
			txt_attack.GetComponent<LerpText>().SetLerp(Manager.manager.GetStatAnimal(Core.main.player.animals[id].level - 1, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack), Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].damage, Core.main.player.animals[id].upgrade_attack), 0);
			txt_special.GetComponent<LerpText>().SetLerp(Manager.manager.GetStatAnimal(Core.main.player.animals[id].level - 1, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special), Manager.manager.GetStatAnimal(Core.main.player.animals[id].level, Core.main.player.animalStats[id].special, Core.main.player.animals[id].upgrade_special), 0);
			if (Core.main.player.animalStats[id].damage_count > 1) { txt_attack.GetComponent<LerpText>().SetSuffix(" x" + Core.main.player.animalStats[id].damage_count); }
			if (Core.main.player.animalStats[id].special_count > 1) { txt_special.GetComponent<LerpText>().SetSuffix(" x" + Core.main.player.animalStats[id].special_count); }
		}
		AudioManager.audio.PlaySoundUpgrade();
		UIManager.manager.panelConta.Atualizar();
		UIManager.manager.AtualizarNotificationAnimals();
		TestarCustos();
		// Clears the selection, so the next tap on any button starts a new preview.
		upgrade_selec = -1;
		glow.SetActive(true);
		glow.GetComponent<Animator>().Play("Upgrade Anim", 0, 0);
		anim_animal.Play("UpgradeAnimal", 0, 0);
		anim_animal.speed = 1;
		// Cancelling first restarts the one-second timer, so back-to-back upgrades do not hide the
		// glow early.
		CancelInvoke("DesativarGlow");
		Invoke("DesativarGlow", 1);
	}

	/// <summary>
	/// Toggles the description panel. Opening it schedules Info again after 5 seconds, and since
	/// info is then true, that call closes it. The CancelInvoke at the start drops any pending
	/// auto-close when the user toggles by hand.
	/// </summary>
	public void Info() {
		CancelInvoke("Info");
		if(!info) {
			panel_desc.GetComponent<Animator>().Play("Abrir");
			Invoke("Info", 5f);
			info = true;
		} else {
			panel_desc.GetComponent<Animator>().Play("Fechar");
			info = false;
		}
	}

	/// <summary>
	/// Switches from the stats view to the skins view, adjusts the shared top panels, and rebuilds
	/// the skin list.
	/// </summary>
	public void Showskins() {
		AudioManager.audio.PlaySoundAbrir();
		panel_stats.SetActive(false);
		panel_skins.SetActive(true);

		UIManager.manager.Panel_TopLeft.SetActive(false);
		UIManager.manager.Panel_TopRight.SetActive(true);
		UIManager.manager.panelConta.OnlyGems(true);
		UIManager.manager.Panel_Tabs.SetActive(false);
		UIManager.manager.Panel_CurrencyUpgrade.SetActive(false);

		foreach (Transform t in skin_content.transform) { Destroy(t.gameObject); }

		GameObject btn_padrao = Instantiate(prefab_skin_btn, skin_content.transform, false);
		// The list always starts with a default entry, built as an AnimalSkins with id 0 for this
		// animal, before any owned skins.
		btn_padrao.GetComponent<SkinBtn>().SetBtn(new AnimalSkins(0, id, 0, string.Empty));

		// Only skins whose id_animal matches the current animal are listed.
		List<AnimalSkins> temp_skins = Core.main.player.animalSkins.FindAll(s => s.id_animal == id);
		for (int i = 0; i < temp_skins.Count; i++)
		{
			GameObject btn_skin = Instantiate(prefab_skin_btn, skin_content.transform, false);
			btn_skin.GetComponent<SkinBtn>().SetBtn(temp_skins[i]);
		}
	}

	/// <summary>
	/// Returns to the stats view. Calling SetPanel rebuilds the model, so a skin chosen in the
	/// skins view appears, and it also resets the preview and description state.
	/// </summary>
	public void SairSkin()
	{
		panel_skins.SetActive(false);
		panel_stats.SetActive(true);
		SetPanel(id, Core.main.player.animalStats[id].name, Core.main.player.animalStats[id].GetRarity());

		UIManager.manager.Panel_Conta.SetActive(true);
		UIManager.manager.Panel_Tabs.SetActive(true);
		UIManager.manager.Panel_TopLeft.SetActive(true);
		UIManager.manager.Panel_TopRight.SetActive(true);
		UIManager.manager.panelConta.OnlyGems(false);
		UIManager.manager.Panel_CurrencyUpgrade.SetActive(true);
		// Switches the shared tab bar to tab index 2 when leaving the skins view.
		UIManager.manager.Panel_Tabs.GetComponent<PanelTabs>().MudarTab(2);
	}
}
