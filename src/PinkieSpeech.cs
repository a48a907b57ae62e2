/*
 * Types a character's speech into a text box one letter at a time and moves through groups of
 * lines on player input. Each entry of sentences is one group; sentenceID picks the group and
 * lineID the next line in it. Update reacts to Cancel or the right mouse button by finishing a
 * line that is still typing, showing the next line, hiding the box, or reopening it at the start
 * of the current group. SetSentence only jumps forward to later groups, except for group 0, which
 * interrupts and saves the current group in lastsentenceID. PrintText or the next press ends the
 * interrupt and restores the saved group.
 */
using UnityEngine;
using TMPro;

public class PinkieSpeech : MonoBehaviour
{
    private string[][] sentences = {
        new string[] { "Упси....."},
        new string[] { "Для начала", "возьми миску на столешнице", "если не достаёшь, то прыгай" },
        new string[] { "Итак...", "Чтобы приготовить кексы нужны:", "мука, сахар, яйца и масло", "сложи всё в миску" },
        new string[] { "Отлично!", "Теперь перемешай всё в миксере!" },
        new string[] { "Замечательно!", "Разлей тесто в форму и неси в печь!" },
        new string[] { "М-м-м", "Осталось только нанести крем, да побольше!" },
        new string[] { "Что это?" },
        new string[] { "Это гидра?!", "Похоже, она хочет кексов" },
        new string[] { "Это всё?", "Теперь поиграем в Бинго?" }
    };

    [SerializeField] private GameObject Speach;
    [SerializeField] private GameObject Giggle, Scary, Speak;

    [SerializeField] private TMP_Text mainText;

    /// <summary>
    /// Starts at 1 because group 0 is kept for interrupts.
    /// </summary>
    private int sentenceID = 1;
    private int lineID;
    /// <summary>
    /// -1 means that no interrupt is pending.
    /// </summary>
    private int lastsentenceID = -1;
    /// <summary>
    /// Empty once the line is fully shown; Update and PrintText test for this.
    /// </summary>
    private string line;
    private int letterID;

    /// <summary>
    /// Starting at 1 lets the first letter print on the first frame.
    /// </summary>
    private float timer = 1;
    private bool ButtonPressed;
    private bool ButtonReleased = true;

    private void Start () {
        // Any other value, including an unset key (GetInt returns 0), keeps the lines declared
        // above. Both arrays must keep the same groups in the same order, because the ids index
        // either one.
        if (PlayerPrefs.GetInt("lang") == 1)
        {
            sentences = new string[][]{
                new string[] { "Oopsie....."},
                new string[] { "At first", "take the bowl on a table.", "If yoy can't reach it, just jump" },
                new string[] { "So...", "To bake some cupcakes you need:", "flour, sugar, egg and butter", "put all it in the bowl" },
                new string[] { "Great!", "Now mix it in the mixer" },
                new string[] { "Terrific!", "Put a dough in the cupcake pan and carry it to the oven!" },
                new string[] { "M-m-m", "Last thing is add some frosting!" },
                new string[] { "What is that?" },
                new string[] { "Is it Hydra?!", "Seems, it wants some cupcakes" },
                new string[] { "Is it it?", "Can we play Bingo now?" }
            };
        }
        NextLine();
    }

    private void Update () {
        // The input counts on release: Cancel at 1 sets ButtonPressed, and the first frame it
        // drops below 1 sets ButtonReleased. A right click counts at once.
        if (Input.GetAxis("Cancel") == 1){
            ButtonPressed = true;
            ButtonReleased = false;
        }
        else if (ButtonPressed) {
            ButtonReleased = true;
        }
        if ((ButtonReleased && ButtonPressed) || Input.GetMouseButtonDown(1)) {
            ButtonPressed = false;
            if (line == ""){
                if (Speach.activeSelf){
                    if (sentenceID == 0) {
                        sentenceID = lastsentenceID;
                        Speach.SetActive(false);
                        lastsentenceID = -1;
                        FaceSwitch(1);
                    }
                    else {
                        if (lineID < sentences[sentenceID].Length) {
                            NextLine();
                        }
                        else {
                            Speach.SetActive(false);
                        }
                    }
                }
                else {
                    Speach.SetActive(true);
                    // Reopening the box restarts the current group from its first line.
                    lineID = 0;
                    NextLine();
                }
            }
            else {
                // Skips the typing. PrintText clears line on its next tick, so the following press
                // advances.
                mainText.text = line;
                letterID = line.Length;
            }
        }
        
        PrintText();
    }

    /// <summary>
    /// Works like Update's press handling for a finished line. After it ends an interrupt, it goes
    /// on to check the restored group in the same call.
    /// </summary>
    private void ShowNextLine(){
        if (Speach.activeSelf) {
            if (sentenceID == 0) {
                sentenceID = lastsentenceID;
                lastsentenceID = -1;
                Speach.SetActive(false);
                FaceSwitch(1);
            }
            if (lineID < sentences[sentenceID].Length) {
                NextLine();
            }
            else {
                Speach.SetActive(false);
            }
        }
    }

    private void PrintText() {
        // At about 60 fps the timer passes 0.075 every fifth frame, so about 12 letters appear per
        // second.
        if (timer >= 0.075f && line != "") {
            timer = 0;
            if (line.Length <= letterID) {
                line = "";
                letterID = 0;
                // The interrupt group has one line, so it closes as soon as that line finishes
                // typing.
                if (sentenceID == 0) {
                    sentenceID = lastsentenceID;
                    Speach.SetActive(false);
                    lastsentenceID = -1;
                    FaceSwitch(1);
                }
            }
            else {
                mainText.text += line[letterID];
                letterID++;
            }
        }
        timer += Time.deltaTime;
    }

    private void NextLine(){
        mainText.text = "";
        line = sentences[sentenceID][lineID];
        lineID++;
    }

    public void SetSentence(int id, int face = 1){
        if (id == 0){
            // Saves the sentence so it can resume after the interrupt ends; a second interrupt
            // keeps the one already saved.
            if (lastsentenceID == -1) lastsentenceID = sentenceID;
            Speach.SetActive(true);
            sentenceID = id;
            lineID = 0;
            letterID = 0;
            NextLine();
            FaceSwitch(2);
        }
        // Forward only: with sentenceID 3, SetSentence(2) does nothing and SetSentence(5) shows
        // group 5. Calls made while an interrupt is pending are dropped, not queued.
        if (sentenceID < id && lastsentenceID == -1) { 
            Speach.SetActive(true);
            sentenceID = id;
            lineID = 0;
            letterID = 0;
            NextLine();
            FaceSwitch(face);
        }
    }

    /// <summary>
    /// 1 shows Speak, 2 Giggle and 3 Scary; other values leave the faces unchanged.
    /// </summary>
    private void FaceSwitch(int face) {
        switch (face)
        {
            case 1:
                {
                    Speak.SetActive(true);
                    Giggle.SetActive(false);
                    Scary.SetActive(false);
                }
                break;
            case 2:
                {
                    Speak.SetActive(false);
                    Giggle.SetActive(true);
                    Scary.SetActive(false);
                }
                break;
            case 3:
                {
                    Speak.SetActive(false);
                    Giggle.SetActive(false);
                    Scary.SetActive(true);
                }
                break;
        }
    }
}
