/*
 * Adds a secret button code to one console. Each left click turns whichever buttons are currently
 * pressed into held ones and counts the click. Once six buttons are held after exactly six such
 * clicks, their names are checked against a fixed set of six. A full match starts a coroutine that
 * recolours the surprise buttons one by one. Once every button is held, all are released in a
 * staggered sequence and the count starts over.
 */
using System.Collections;
using UnityEngine;

public class ArduboyConntroller4Mitaro : ArduboyController
{
    public Transform buttonsParent;
    public Transform[] surpriseButtons;

    public Material surpriseMaterial;
    [SerializeField]
    private AudioClip surpriseAudioClip;
    private int numPresses = 0;

    protected override void Start()
    {
        base.Start();
        foreach (var kv in buttonDictionary)
        {
            ArduboyButtonData buttonData = kv.Value;
            // Gives this console deeper travel, one unit instead of the default 0.1; the setter
            // re-reads each button's current position as its released one.
            buttonData.travelDist = 1f;
        }
    }
    protected override void Update()
    {
        base.Update();
        if (Input.GetMouseButtonDown(0))
        {
            // numPressed counts distinct held buttons on this click, while numPresses counts
            // clicks on buttons since the last reset, so clicking one button twice raises only
            // numPresses.
            int numPressed = 0;
            foreach (ArduboyButton button in this.Buttons)
            {
                if (button.pressed)
                {
                    numPresses++;
                    button.Hold();
                }

                if (button.hold)
                {
                    numPressed++;
                }
            }


            if (numPressed == 6)
            {
                Debug.Log("verification");
                int numMatched = 0;
                // numPresses of 6 together with six held buttons means six clicks on six different
                // buttons.
                if (numPresses == 6)
                {
                    foreach (ArduboyButton button in this.Buttons)
                    {
                        if (button.hold)
                        {
                            // Each case is a distinct name, so numMatched reaches 6 only when the
                            // six held buttons are exactly the accepted six.
                            switch (button.ButtonName)
                            {
                                case "0_1":
                                    numMatched++;
                                    break;
                                case "1_6":
                                    numMatched++;
                                    break;
                                case "2_0":
                                    numMatched++;
                                    break;
                                case "3_4":
                                    numMatched++;
                                    break;
                                case "4_0":
                                    numMatched++;
                                    break;
                                case "5_1":
                                    numMatched++;
                                    break;
                                default:
                                    break;
                            };
                        }
                    }
                }

                if (numMatched == 6)
                {
                    StartCoroutine(triggerEasterEgg(0.05f));
                }
                else
                {
                    Debug.Log("fialed verification with num: " + numMatched);
                }
            }

            // On a console with exactly six buttons, this also fires on the same click as the code
            // check.
            if (numPressed == this.Buttons.Length)
            {
                StartCoroutine(resetButtons(0.01f));
            }
        }
    }

    IEnumerator triggerEasterEgg(float stepTime)
    {
        // Does nothing without surpriseMaterial. Otherwise it holds every button down, then frees
        // each surprise button and swaps its material, one every stepTime seconds.
        if (surpriseMaterial)
        {
            foreach (ArduboyButton button in this.Buttons)
            {
                button.hold = true;
            }
            Singleton<AudioManager>.Instance.PlayClip(surpriseAudioClip);
            foreach (Transform button in surpriseButtons)
            {
                button.GetComponent<ArduboyButton>().hold = false;
                button.GetComponent<MeshRenderer>().material = surpriseMaterial;
                yield return new WaitForSeconds(stepTime);
            }
        }
    }

    IEnumerator resetButtons(float stepTime)
    {
        // Cleared first, so clicks made during the staggered release start a new count.
        numPresses = 0;
        Debug.Log("reset buttons");
        foreach (ArduboyButton button in this.Buttons)
        {
            // Each button must carry ArduboyButton4Mitaro, or GetComponent returns null and the
            // call throws. Release also plays the up clip, giving one sound per button, 0.01 s
            // apart.
            button.GetComponent<ArduboyButton4Mitaro>().Release();

            yield return new WaitForSeconds(stepTime);
        }

        foreach (var kv in buttonDictionary)
        {
            // Clears pressed and hold on every button's data once the staggered release is done.
            kv.Value.Release();
        }
    }
}
