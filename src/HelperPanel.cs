/*
 * Keeps per-level counters in datas, indexed by level number, and shows one entry's values in the
 * panel labels. The Add methods raise a counter of the entry for GameController's current level,
 * and the Timer coroutine adds one second per second while it runs. SetPanel displays the entry of
 * the level before the current one; OnClickPanel jumps to level setLvl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelperPanel : MonoBehaviour
{
    public static HelperPanel instance;

    public Text levelLabel;
    public Text timeLabel;
    public Text checkPointsLabel;
    public Text pasosLabel;
    public Text monedasLabel;
    public Text misionesLabel;
    /// <summary>
    /// Indexed by level number, so it needs an entry for every level shown or counted.
    /// </summary>
    public List<LevelData> datas;
    public int currentLevel;
    public GameObject panel;

    /// <summary>
    /// Level that OnClickPanel forces.
    /// </summary>
    public int setLvl = 10;
    
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Endless loop that ends only when the coroutine is stopped or its object is disabled or
    /// destroyed.
    /// </summary>
    private IEnumerator Timer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            AddSecond();
        }
    }
    
    /// <summary>
    /// The level number serves both as the displayed text and as the index into datas.
    /// </summary>
    public void UpdateLabels(int lvl)
    {
        levelLabel.text = lvl.ToString();
        monedasLabel.text = datas[lvl].monedas.ToString();
        pasosLabel.text = datas[lvl].pasos.ToString();
        misionesLabel.text = datas[lvl].misiones.ToString();
        timeLabel.text = datas[lvl].seconds.ToString();
        checkPointsLabel.text = datas[lvl].checkpoints.ToString();
    }

    public void ResetData()
    {
      
    }

    public void SetPanel(bool set)
    {
        // Shows data of the previous level; at level 0 there is none, so level 0's own.
        UpdateLabels(Mathf.Max(GameController.instance.currentLevel-1, 0));
        panel.SetActive(set);
    }

    public void OnClickPanel()
    {
        GameController.instance.ForceLevel(setLvl);
        // These resets use this panel's own currentLevel field, which is separate from
        // GameController's.
        datas[currentLevel].misiones = 0;
        datas[currentLevel].monedas = 0;
        datas[currentLevel].pasos = 0;
    }
    public void AddSecond()
    {
        datas[GameController.instance.currentLevel].seconds += 1;
    }

    public void AddPaso()
    {
        datas[GameController.instance.currentLevel].pasos += 1;
    }

    public void AddMoneda()
    {
        datas[GameController.instance.currentLevel].monedas += 1;
    }

    public void AddMision()
    {
        datas[GameController.instance.currentLevel].misiones += 1;
    }

    /// <summary>
    /// Increments checkpoints.
    /// </summary>
    public void AddTiempo()
    {
        datas[GameController.instance.currentLevel].checkpoints += 1;
    }

    
}

[System.Serializable]
public class LevelData
{
    public int pasos;
    public int monedas;
    public int misiones;
    public int seconds;
    public int checkpoints;
}
