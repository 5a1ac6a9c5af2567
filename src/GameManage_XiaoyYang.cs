/*
 * Runs a round-based audio matching game. Rounds are consecutive slices of the data asset's
 * characters sized by num, and each round shuffles names onto the slots and speaks one random name
 * as the prompt. DoRightCheck starts the right-answer animation and chooses the next prompt, and
 * DoWrongCheck plays the wrong clip. The end handlers then replay the prompt or advance
 * CurrentStep when no slot is active. Each round also recolours the TangYuan objects from YanSe
 * and resets the sprays, while static IsPlay and Responding flags on Character_XiaoYang gate input
 * during sound or animation.
 */
using DG.Tweening;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using System.IO;
using System;
using Random = UnityEngine.Random;
using Sirenix.Utilities;
using UnityEngine.SceneManagement;
using System.Data;

public class GameManage_XiaoyYang : SerializedMonoBehaviour
{
    public static GameManage_XiaoyYang instance;

    public Animator player;
    public AudioManager AudioPlayer;
    public Dictionary<string, AudioClip> AudioClips;


    public int _currentStep = 0;
    /// <summary>
    /// Entering a round copies that round's YanSe row into each TangYuan renderer slot by slot, so
    /// each renderer needs at least YanSe[step].Length materials. sum, the total of earlier round
    /// sizes, locates the slice: num = {2,3} and step 1 give Characters[2..4]. Round 0 fills the
    /// slots and picks a prompt at once. Later rounds raise IsPlay and fire ToLook, and a value
    /// past the last round ends the game.
    /// </summary>
    public int CurrentStep
    {
        get
        {
            return _currentStep;

        }
        set
        {
            _currentStep = value;
            if (_currentStep < num.Length)
            {

                TangYuan.ForEach(e =>
                {
                    // An empty YanSe skips recolouring; otherwise it needs a row for every round.
                    if (YanSe.Length != 0)
                    {
                        for (int i = 0; i < YanSe[_currentStep].Length; i++)
                        {
                            e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[_currentStep][i]);

                        }
                    }
                });

                int sum = 0;
                for (int i = 0; i < _currentStep; i++)
                {
                    sum += num[i];
                }
                repareChar = Characters.GetRange(sum, num[_currentStep]);
                if (_currentStep > 0)
                {
                    Character_XiaoYang.IsPlay = true;
                    player.SetTrigger("ToLook");
                }
                else
                {
                    init();
                    UpdateRightChar();
                }
            }
            else
            {
                // Invoke finds PlayVideo by name after waitTimeEnd seconds.
                Invoke("PlayVideo", waitTimeEnd);
            }

        }
    }

    public string RightCharacter;

    public List<Character_XiaoYang> allCharacters = new List<Character_XiaoYang>();
    public List<string> Characters = new List<string>();
    public List<CharacterData> CharacterDatas;
    public List<string> repareChar = new List<string>();
    /// <summary>
    /// Shown one at a time by ShowSpray, and all hidden again when init starts a round.
    /// </summary>
    public GameObject[] spray;

    public GameData data;

    public Character_XiaoYang rightCharacter;

    /// <summary>
    /// Material sets per round; row 0 is restored again at game end.
    /// </summary>
    public Material[][] YanSe;

    public string[] names;
    public int[] num;
    public GameObject End;
    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();
    public List<GameObject> TangYuan = new List<GameObject>();

    public Animation anim;

    /// <summary>
    /// Objects hidden in pairs by eHide, where entry i pairs with entry i + 7.
    /// </summary>
    public GameObject[] e;
    public float waitTime;
    public float waitTimeEnd;
    public Canvas[] cs;

    /// <summary>
    /// Clearing the movie player's texture references first lets UnloadUnusedAssets release them;
    /// then every canvas and the object found by name are hidden.
    /// </summary>
    public void Back()
    {
        MoviePlayerManager_game.Instance.player.targetTexture = null;
        MoviePlayerManager_game.Instance.MovieScreen.texture = null;
        MoviePlayerManager_game.Instance.render = null;
        Resources.UnloadUnusedAssets();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = false;
        }
        GameObject.Find("游戏").SetActive(false);
    }


    public void PlayVideo()
    {
        MoviePlayerManager_game.Instance.PlayVideoByVideoPath(GameEndAudio);

    }

    /// <summary>
    /// Callback after the end video: restores the round-0 colours, shows flag, hides flag_end,
    /// shows End if assigned, then enables GameEnd.
    /// </summary>
    [Obsolete]
    void GameEndAudio()
    {
        anim.GetComponent<ShowModel_XiaoYang>().Deng();
        TangYuan.ForEach(e =>
        {
            for (int i = 0; i < YanSe[0].Length; i++)
            {
                e.GetComponent<Renderer>().materials[i].CopyPropertiesFromMaterial(YanSe[0][i]);

            }
        });
        flag.ForEach(e =>
        {
            e.gameObject.SetActive(true);
        });
        flag_end.ForEach(e =>
        {
            e.gameObject.SetActive(false);
        });
        if (End != null)
        {
            End.SetActive(true);
        }
        GameEndFunc();
    }

    public GameObject GameEnd;
    private void GameEndFunc()
    {
        GameEnd.SetActive(true);
    }

    public void InitScene()
    {
        SceneManager.LoadScene("scene");

    }
    #region Events

    /// <summary>
    /// Each clip is registered under its character name unless the key exists, so earlier entries
    /// win. CurrentStep = 0 must run before the prompt plays, because it sets RightCharacter.
    /// </summary>
    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach(e =>
        {
            e.gameObject.SetActive(false);
        });

        CharacterDatas = data.Characters.Select(e => e).ToList();
        CharacterDatas.ForEach(e =>
        {
            if (!AudioClips.ContainsKey(e.CharacterName))
            {
                AudioClips.Add(e.CharacterName, e.CharAudio);
            }
        });

        Characters = CharacterDatas.Select(e => e.CharacterName).ToList();
        CurrentStep = 0;
        Character_XiaoYang.Responding = false;
        PlayAudioClip(AudioClips[RightCharacter]);

        StartCoroutine(Responding());
    }

    /// <summary>
    /// Holds Responding false for the prompt's length, so TryAgain refuses until the prompt ends.
    /// </summary>
    public IEnumerator Responding()
    {
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character_XiaoYang.Responding = true;
    }

    public void TryAgain()
    {
        // Replays only when idle: the prompt is done, SetAnim is back at 0, no character is
        // animating, and a prompt remains.
        if (Character_XiaoYang.Responding && player.GetInteger("SetAnim") == 0 && !Character_XiaoYang.IsPlay && !RightCharacter.IsNullOrWhitespace())
        {
            Character_XiaoYang.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
        else
        {
            Debug.Log("动画播放中或者正在读" + Character_XiaoYang.Responding + "--" + player.GetInteger("SetAnim"));
        }
    }

    /// <summary>
    /// The index must lie within spray; a shown spray stays on until the next init.
    /// </summary>
    public void ShowSpray(int index)
    {
        spray[index].SetActive(true);
    }

    /// <summary>
    /// Hides the answered slot and resets the animator. It advances when no slot object remains
    /// active; otherwise it speaks the prompt DoRightCheck already picked.
    /// </summary>
    public void animEnd()
    {
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }

        player.SetInteger("SetAnim", 0);
        Character_XiaoYang.IsPlay = false;
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {
            CurrentStep++;
        }
        else
        {
            Character_XiaoYang.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    /// <summary>
    /// Follow-up for the wrong path: RightCharacter is unchanged, so the same name is spoken again
    /// unless no slot is active.
    /// </summary>
    public void animEndFalse()
    {
        player.SetInteger("SetAnim", 0);
        Character_XiaoYang.IsPlay = false;

        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {
            CurrentStep++;
        }
        else
        {
            Character_XiaoYang.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    public void animStart()
    {
        rightCharacter.Close();
    }
    public void animStartAndEnd()
    {
        animStart();
    }

    #endregion

    void Start()
    {
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
    }

    public void StartGame()
    {
        Character_XiaoYang.IsPlay = false;
        AudioPlayer.Play(AudioClips["play1"], () => { AudioPlayer.Play(AudioClips["play2"], GameStartFunc); });
    }

    /// <summary>
    /// Starts prompting in a later round: picks from the repareChar the setter filled, clears both
    /// gates, and plays the prompt.
    /// </summary>
    public void MiddleEnd()
    {
        player.SetInteger("SetAnim", 0);
        UpdateRightChar();
        Character_XiaoYang.Responding = false;
        Character_XiaoYang.IsPlay = false;

        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }

    public void playMidAudio()
    {
        init();
        if (names.Length != 0)
        {
            PlayAudioClip(AudioClips[names[_currentStep]]);
        }

    }

    /// <summary>
    /// init must run before MiddleEnd, because init indexes the full repareChar and UpdateRightChar
    /// removes an entry from it.
    /// </summary>
    IEnumerator playMidAudioAndEnd()
    {
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
    }

    /// <summary>
    /// With index 2 this hides e[2] and e[9]; e needs more than index + 7 entries.
    /// </summary>
    public void eHide(int index)
    {
        e[index].SetActive(false);
        e[index + 7].SetActive(false);
    }

    public void PlayAudioClip(AudioClip clip)
    {
        AudioPlayer.Play(clip, null);
    }

    private void PlayAudioClip2(AudioClip clip)
    {
        AudioPlayer.Play2(clip);
    }

    /// <summary>
    /// SetAnim 99 keeps the parameter non-zero, so TryAgain stays blocked while the legacy wrong
    /// clip plays for its full length; animEndFalse then resets it to 0.
    /// </summary>
    public IEnumerator DoWrongCheck()
    {
        player.SetInteger("SetAnim", 99);

        anim.Play("wrong");
        yield return new WaitForSeconds(anim["wrong"].length);

        animEndFalse();

    }
    /// <summary>
    /// SetAnim is the slot index plus one plus the sizes of earlier rounds. With num = {3,4}, slot
    /// 1 in round 1 gives 1 + 1 + 3 = 5. The next prompt is chosen before the animation ends.
    /// </summary>
    internal void DoRightCheck(Character_XiaoYang flag)
    {
        int sum = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }

        int index = allCharacters.FindIndex(e => e == flag);
        player.SetInteger("SetAnim", index + 1 + sum);
        rightCharacter = flag;

        UpdateRightChar();
    }

    /// <summary>
    /// Remove deletes the first equal entry, so duplicate names are taken one at a time. An empty
    /// list leaves RightCharacter empty, which TryAgain refuses.
    /// </summary>
    private void UpdateRightChar()
    {
        if (repareChar.Count != 0)
        {

            string s = repareChar[new System.Random().Next(repareChar.Count)];
            repareChar.Remove(s);
            RightCharacter = s;
        }
        else
        {
            RightCharacter = "";
        }
    }

    /// <summary>
    /// Resets the model and hides all sprays before shuffling. Slot i gets name
    /// repareChar[result[i]] and the sprite of CharacterDatas[result[i] + sum], which is the same
    /// data entry because Characters mirrors CharacterDatas.
    /// </summary>
    private void init()
    {
        anim.GetComponent<ShowModel_XiaoYang>().Deng();

        for (int j = 0; j < spray.Length; j++)
        {
            spray[j].SetActive(false);
        }

        int sum = 0;

        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }

        int[] original = new int[num[_currentStep]];
        for (int i = 0; i < original.Length; i++)
        {
            original[i] = i;
        }

        int[] result = new int[num[_currentStep]];
        int pick = 0;
        int length = 0, index = 0;
        // Draws without replacement with an exclusive upper bound, moving the last live value into
        // the picked place. With three slots, picking 1 from {0,1,2} leaves {0,2}, picking 0
        // leaves {2}, and the result is {1,0,2}.
        while (length < num[_currentStep])
        {
            int range = num[_currentStep] - length;

            pick = Random.Range(0, range);
            result[index++] = original[pick];
            length++;
            original[pick] = original[range - 1];
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            print("随机后" + result[i]);
        }

        // allCharacters must hold at least num[step] slots.
        for (int i = 0; i < num[_currentStep]; i++)
        {
            allCharacters[i].Init(repareChar[result[i]], CharacterDatas[result[i] + sum].NormalSpritePath, _currentStep);
            allCharacters[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reads the whole file into memory; LoadImage replaces the given width and height with the
    /// decoded image's size.
    /// </summary>
    private Texture loadFile(string filePath, int width, int height)
    {
        FileStream fileStream = new FileStream(filePath, FileMode.Open);
        fileStream.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fileStream.Length];
        fileStream.Read(bytes, 0, (int)fileStream.Length);
        fileStream.Flush();
        fileStream.Close();
        Texture2D texture2D = new Texture2D(width, height);
        texture2D.LoadImage(bytes);
        return texture2D;
    }


    /// <summary>
    /// name has the form clip|seconds. With x|1.5 and a 4-second clip, it plays x, waits 1.5 s,
    /// plays the guohe sound, waits the remaining 2.5 s, returns to init and runs animEnd. The part
    /// after the bar must exist and parse as a float.
    /// </summary>
    private IEnumerator animPause(string name)
    {
        string[] strs = name.Split('|');
        anim.Play(strs[0]);
        yield return new WaitForSeconds(float.Parse(strs[1]));
        AudioPlayer.Play(AudioClips["guohe"], null);
        yield return new WaitForSeconds(anim[strs[0]].length - float.Parse(strs[1]));
        anim.Play("init");
        animEnd();
    }

    [Obsolete]
    private void Update()
    {
    }
}
