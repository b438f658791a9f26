/*
 * Switches between tab buttons, widening the chosen one and shrinking the previous one. Click and
 * MudarTab both move selec into anterior, store the new index, restart the SetSize coroutine that
 * animates both widths, and play the button animations. Click also plays a sound and asks
 * UIManager to open the matching panel. Start selects tab 1 through Click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelTabs : MonoBehaviour
{
    public Button[] btns;
    public float size_selec;
    public float size_normal;

    public int selec;
    public int anterior;

    // Start is called before the first frame update
    void Start()
    {
        Click(1);


    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void MudarTab(int i)
    {
        anterior = selec;
        selec = i;

        // Stopping by name before restarting keeps only one SetSize running, so an earlier
        // animation cannot fight the new one over the same widths.
        StopCoroutine("SetSize");
        StartCoroutine("SetSize");

        btns[selec].animator.Play("Selec");

        // Selecting the current tab again leaves anterior equal to selec, so its Close animation
        // is skipped.
        if(anterior != selec)
            btns[anterior].animator.Play("Close",0,0);
    }
    public void Click(int i)
    {
        UIManager.manager.PlaySoundAbrir();
        anterior = selec;
        selec = i;

        StopCoroutine("SetSize");
        StartCoroutine("SetSize");

        btns[selec].animator.Play("Selec");

        if (anterior != selec)
            btns[anterior].animator.Play("Close", 0, 0);

        // Only indexes 0 to 2 open a panel, while 3 and 4 change only the highlight.
        switch (i)
        {
            case 0:
                UIManager.manager.AbrirShop();
                break;

            case 1:
                UIManager.manager.OpenBrawl();
                break;
            case 2:
                UIManager.manager.OpenAnimals(false);
                break;

            case 3:
                break;

            case 4:
                break;

        }

    }

    public IEnumerator SetSize()
    {
       float x_atual = btns[selec].image.rectTransform.sizeDelta.x;
       float x_anterior = btns[anterior].image.rectTransform.sizeDelta.x;

        // The loop ends once either width reaches its target exactly, not both.
        while (x_atual != size_selec && x_anterior != size_normal)
        {
            // Each fixed step closes a set fraction of the remaining gap. With a factor of 0.2, a
            // width of 100 heading to 200 becomes 120, then 136.
            x_atual = Mathf.Lerp(x_atual, size_selec, Time.fixedDeltaTime * 10);
            x_anterior = Mathf.Lerp(x_anterior, size_normal, Time.fixedDeltaTime * 10);

            btns[selec].image.rectTransform.sizeDelta = new Vector2(x_atual, btns[selec].image.rectTransform.rect.size.y);
            if (anterior != selec)
                btns[anterior].image.rectTransform.sizeDelta = new Vector2(x_anterior, btns[anterior].image.rectTransform.rect.size.y);

            yield return new WaitForFixedUpdate();
        }
       
        // Snap both widths to their exact sizes, since the loop can exit before either lands. The
        // same tab clicked again keeps its selected width.
        btns[selec].image.rectTransform.sizeDelta = new Vector2(size_selec, btns[selec].image.rectTransform.rect.size.y);
        if (anterior != selec)
            btns[anterior].image.rectTransform.sizeDelta = new Vector2(size_normal, btns[anterior].image.rectTransform.rect.size.y);

    }
}
