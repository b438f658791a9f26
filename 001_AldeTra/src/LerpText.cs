/*
 * Animates a number in a TextMeshPro label from a start value to a target value, either as plain
 * text or as a "value/max" bar with a fill image. A SetLerp overload stores the values, and DoLerp
 * redraws at once and schedules FazerLerp after a delay. FazerLerp then starts the Lerp coroutine,
 * which eases the value each physics step and redraws through AtualizarTexto. When a next maximum
 * is given, passing the current maximum counts as a level-up: the level label rises by one, an
 * animation and sound play, and the bar moves to the next range.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LerpText : MonoBehaviour
{
    float valorAtual;
    float valorFinal;

    /// <summary>
    /// valorMax is the current bar maximum, nextValorMax is the maximum after a level-up and is
    /// used only when above zero, and prevValorMax is where the current bar starts.
    /// </summary>
    float valorMax;
    float nextValorMax;
    float prevValorMax;

    /// <summary>
    /// barra selects the "value/max" bar display; startZero makes the bar count from zero after a
    /// level-up instead of from the old maximum.
    /// </summary>
    bool barra;
    bool startZero;

    public Image img_barra;
    public TextMeshProUGUI txt_valor;
    public TextMeshProUGUI txt_nivel;
    public Color cor_barra;
    public Animator anim;
    public Animator anim_levelUp;
    public Image img_rank;

    public bool som = true;

    /// <summary>
    /// Set once the level-up in AtualizarTexto has fired, so it fires at most once per lerp;
    /// cleared by the overloads that take a maximum.
    /// </summary>
    public bool aumentou;

    string suffix  = string.Empty;
    string prefix  = string.Empty;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SetSuffix(string suffix)
    {
        this.suffix = suffix;
    }

    public void SetPreffix(string prefix)
    {
        this.prefix = prefix;
    }

    /// <summary>
    /// Plain-number mode: no bar and no level-up.
    /// </summary>
    public void SetLerp(int valorAtual, int valorFinal, float time)
    {
        this.valorAtual = valorAtual;
        this.valorFinal = valorFinal;
        this.nextValorMax = 0;

        barra = false;

        DoLerp(time);
    }

    public void SetLerp(int valorAtual, int valorFinal, int valorMax, float time)
    {
        this.nextValorMax = 0;
        this.prevValorMax = 0;
        this.startZero = false;
        aumentou = false;

        this.valorAtual = valorAtual;
        this.valorFinal = valorFinal;
        this.valorMax = valorMax;
        barra = true;

        DoLerp(time);
    }

    public void SetLerp(int valorAtual, int valorFinal, int valorMax, int prevValorMax, int nextValorMax, bool startZero, float time)
    {
        this.nextValorMax = nextValorMax;

        this.valorAtual = valorAtual;
        this.valorFinal = valorFinal;
        this.valorMax = valorMax;
        this.startZero = startZero;
        this.prevValorMax = prevValorMax;
        barra = true;
        aumentou = false;

        DoLerp(time);


    }

    public void DoLerp(float time)
    {
        // Prefix and suffix are cleared here, so SetPreffix and SetSuffix must be called after
        // SetLerp for them to show.
        suffix = string.Empty;
        prefix = string.Empty;

        // Stopping running coroutines and the pending invoke lets a new lerp replace one in
        // progress.
        StopAllCoroutines();
        CancelInvoke("FazerLerp");

        AtualizarTexto();

        // Invoked by name, so renaming FazerLerp breaks the delayed start.
        Invoke("FazerLerp", time);
    }

    public void FazerLerp()
    {
        // When the object is inactive the lerp is skipped and the start value stays shown.
        if(gameObject.activeSelf)
            StartCoroutine("Lerp");
    }

    public IEnumerator Lerp()
    {
        float t = 0f;

        int valorArredondado = Mathf.RoundToInt(valorAtual);
        if (som)
        {
            AudioManager.audio.PlayLerp();
        }

        while (valorAtual != valorFinal)
        {
            
            // Each step moves a fraction t of the remaining distance, and t grows by
            // fixedDeltaTime; with a step of 0.02, t is 0.2 after 10 steps. Once t reaches 1 the
            // value lands exactly on valorFinal, which ends the loop.
            valorAtual = Mathf.Lerp(valorAtual, valorFinal, t);

            // The pulse animation replays only when the rounded number on screen changes.
            if (anim != null && Mathf.RoundToInt(valorAtual) != valorArredondado)
            {
                anim.Play("TextLerp", 0, 0f);
                valorArredondado = Mathf.RoundToInt(valorAtual);
            }

            AtualizarTexto();

            t += Time.fixedDeltaTime;
            // The sound is cut once t passes 0.5, even if the count is still running.
            if (som && t > 0.5f && AudioManager.audio.lerp.isPlaying)
            {
                AudioManager.audio.StopLerp();
            }
            yield return new WaitForFixedUpdate();
        }

        valorAtual = valorFinal;
        AtualizarTexto();
    }

    public void AtualizarTexto()
    {
        float valueAtual = valorAtual;
        float valueMax = valorMax;

        if (nextValorMax > 0)
        {
            // Example: valorMax 100, nextValorMax 250 and valorAtual 120 with startZero show
            // 20/250 and fill 0.08.
            if (valorAtual >= valorMax)
            {
                if (startZero)
                {
                    valueAtual = valorAtual - valorMax;
                }
                valueMax = nextValorMax;

                if (!aumentou)
                {
                    // The level label must hold an integer, which is raised by one.
                    txt_nivel.text = (int.Parse(txt_nivel.text) + 1) + string.Empty;
                    
                    aumentou = true;

                    anim_levelUp.gameObject.SetActive(true);
                    anim_levelUp.Play("Upgrade Anim", 0, 0f);

                    CancelInvoke("DesativarAnimLevelUp");

                    // Hides the level-up object after one second; the CancelInvoke before it keeps
                    // only one hide pending.
                    Invoke("DesativarAnimLevelUp", 1f);

                    AudioManager.audio.PlaySoundUpgrade();

                    if(img_rank != null)
                    {
                        // Shows the icon for the rank one above the player's current rank.
                        img_rank.sprite = Manager.manager.GetIconRank(AldeTra.Core.main.player.rank + 1);
                    }
                }
            }
        }

        if (barra)
        {
            txt_valor.text = Mathf.RoundToInt(valueAtual) + "/" + valueMax;

            if (startZero)
            {
                img_barra.fillAmount = valueAtual / valueMax;
            }
            else
            {
                // Without startZero, after a level-up the bar spans from the old maximum to the
                // new one, e.g. (120-100)/(250-100) ≈ 0.13. Before it the bar spans from
                // prevValorMax to valorMax, e.g. prevValorMax 50, valorMax 100 and value 75 give
                // 0.5.
                if(aumentou)
                    img_barra.fillAmount = ((valueAtual - valorMax)) / (valueMax - valorMax);
                else
                    img_barra.fillAmount = ((valueAtual - prevValorMax)) / (valueMax - prevValorMax);
            }

            // A full bar with no further maximum turns translucent green; in every other case
            // cor_barra is restored.
            if (img_barra.fillAmount >= 1f && nextValorMax <= 0)
            {
                img_barra.color = new Color32(40, 255, 40, 180);
            }
            else
            {
                if (img_barra.color != cor_barra)
                    img_barra.color = cor_barra;
            }

        }
        else
        {
            txt_valor.text = prefix + Mathf.RoundToInt(valueAtual) + suffix;
        }

        
    }

    public void DesativarAnimLevelUp()
    {
        anim_levelUp.gameObject.SetActive(false);
    }
}
