/*
 * Runs a round-based audio matching game. The data asset's character list is split into
 * consecutive rounds sized by num. Each round shuffles its names onto the scene slots, and one
 * random name is spoken as the prompt. DoRightCheck starts the animator on the chosen slot and
 * picks the next prompt. The animEnd handlers then either replay that prompt or advance
 * CurrentStep once no slot object is active. The static IsPlay and Responding flags on
 * Character_XiaoNiu gate input while animations or prompts run, and after the last round a video
 * plays before the end objects are shown.
 */
using DG.Tweening;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using System.IO;
using System;
using Sirenix.Utilities;
using UnityEngine.SceneManagement;
using System.Data;


public class GameManage_XiaoNiu : SerializedMonoBehaviour
{
    public static GameManage_XiaoNiu instance;

    public Animator player;
    public AudioManager AudioPlayer;
    public Dictionary<string, AudioClip> AudioClips;

    public int _currentStep = 0;

    /// <summary>
    /// Setting the step selects that round's slice of Characters: with num = {3,4,2} and a value of
    /// 2, sum is 7 and repareChar becomes Characters[7..8]. Round 0 fills the slots and picks a
    /// prompt at once. Later rounds only raise IsPlay and fire ToLook, leaving init and the prompt
    /// to playMidAudio and MiddleEnd. A value at or past num.Length ends the game.
    /// </summary>
    public int CurrentStep
    {
        get { return _currentStep; }
        set
        {
            _currentStep = value;
            if (_currentStep < num.Length)
            {
                int sum = 0;
                for (int i = 0; i < _currentStep; i++)
                {
                    sum += num[i];
                }
                repareChar = Characters.GetRange(sum, num[_currentStep]);
                if (_currentStep > 0)
                {
                    Character_XiaoNiu.IsPlay = true;
                    player.SetTrigger("ToLook");
                    wujiuwujiujiu = true;
                }
                else
                {
                    init();
                    UpdateRightChar();
                }
            }
            else
            {
                // Invoke finds the method by its name string after waitTimeEnd seconds, so
                // PlayVideo must keep this name.
                Invoke("PlayVideo", waitTimeEnd);
            }
        }
    }

    public string RightCharacter;

    public List<Character_XiaoNiu> allCharacters = new List<Character_XiaoNiu>();
    /// <summary>
    /// Names of every character in data order; each round is a consecutive slice of this list,
    /// sized by num.
    /// </summary>
    public List<string> Characters = new List<string>();
    public List<CharacterData> CharacterDatas;
    /// <summary>
    /// Names of the current round not yet used as a prompt; UpdateRightChar removes each one it
    /// picks.
    /// </summary>
    public List<string> repareChar = new List<string>();

    public GameData data;

    Character_XiaoNiu rightCharacter;

    /// <summary>
    /// Per-round audio keys, indexed by the current step in playMidAudio.
    /// </summary>
    public string[] names;
    /// <summary>
    /// Characters per round. Its length is the round count, and no entry may exceed
    /// allCharacters.Count, because init fills slots 0 to num[step]-1.
    /// </summary>
    public int[] num;
    public GameObject End;
    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();

    /// <summary>
    /// Raised when a later round begins, and cleared by StartGame and MiddleEnd.
    /// </summary>
    public bool wujiuwujiujiu = false;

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
    /// Callback given to the end video: shows the flag objects, hides flag_end, shows End when
    /// assigned, then enables GameEnd.
    /// </summary>
    [Obsolete]
    void GameEndAudio()
    {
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
    /// Each character's clip is registered under its name only if the key is absent, so a preset
    /// entry or an earlier duplicate name wins. CurrentStep = 0 must run before the prompt plays,
    /// because it is what sets RightCharacter.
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
        Character_XiaoNiu.Responding = false;
        PlayAudioClip(AudioClips[RightCharacter]);

        StartCoroutine(Responding());
    }

    /// <summary>
    /// Keeps Responding false for the prompt clip's length, so TryAgain refuses until the prompt
    /// has finished.
    /// </summary>
    public IEnumerator Responding()
    {
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character_XiaoNiu.Responding = true;
    }

    public void TryAgain()
    {
        // Replays only when idle: the last prompt has finished, SetAnim is back at 0, no character
        // animation runs, and a prompt remains.
        if (Character_XiaoNiu.Responding && player.GetInteger("SetAnim") == 0 && !Character_XiaoNiu.IsPlay && !RightCharacter.IsNullOrWhitespace())
        {
            Character_XiaoNiu.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
        else
        {
            Debug.Log("动画播放中或者正在读" + Character_XiaoNiu.Responding + "--" + player.GetInteger("SetAnim"));
        }
    }

    /// <summary>
    /// Hides the answered character and resets the animator. It advances the round once no slot
    /// object is active; otherwise it speaks the prompt that DoRightCheck already chose.
    /// </summary>
    public void animEnd()
    {
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }

        player.SetInteger("SetAnim", 0);
        Character_XiaoNiu.IsPlay = false;
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {
            CurrentStep++;
        }
        else
        {

            Character_XiaoNiu.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    /// <summary>
    /// Same follow-up as animEnd, but without hiding a character.
    /// </summary>
    public void animEndWrong()
    {
        player.SetInteger("SetAnim", 0);
        Character_XiaoNiu.IsPlay = false;
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {
            CurrentStep++;
        }
        else
        {

            Character_XiaoNiu.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    public void animEndFalse()
    {
        player.SetInteger("SetAnim", 0);
        Character_XiaoNiu.IsPlay = false;

        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {
            CurrentStep++;
        }
        else
        {
            Character_XiaoNiu.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    /// <summary>
    /// rightCharacter is the slot passed to the latest DoRightCheck.
    /// </summary>
    public void animStart()
    {
        rightCharacter.Close();
        rightCharacter.paiziHide();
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

    /// <summary>
    /// Plays play1, then play2 from play1's callback, and starts the round from play2's callback.
    /// </summary>
    public void StartGame()
    {
        wujiuwujiujiu = false;
        Character_XiaoNiu.IsPlay = false;
        AudioPlayer.Play(AudioClips["play1"], () => { AudioPlayer.Play(AudioClips["play2"], GameStartFunc); });
    }

    /// <summary>
    /// Starts prompting in a later round: picks a prompt from the repareChar the setter filled,
    /// clears both gates, and plays it.
    /// </summary>
    public void MiddleEnd()
    {
        player.SetInteger("SetAnim", 0);
        wujiuwujiujiu = false;
        UpdateRightChar();
        Character_XiaoNiu.Responding = false;
        Character_XiaoNiu.IsPlay = false;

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
    /// init must run before MiddleEnd, because init indexes repareChar across the whole round and
    /// UpdateRightChar removes an entry from it.
    /// </summary>
    IEnumerator playMidAudioAndEnd()
    {
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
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
    /// SetAnim gets a number unique across all rounds: slot index plus one plus the sizes of
    /// earlier rounds. With num = {3,4}, slot 1 in round 1 gives 1 + 1 + 3 = 5. The next prompt is
    /// chosen here so animEnd can speak it at once.
    /// </summary>
    internal void DoRightCheck(Character_XiaoNiu flag)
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
    /// Slot i gets the name repareChar[result[i]] and the sprite of CharacterDatas[result[i] +
    /// sum]. Both come from the same data entry because Characters mirrors CharacterDatas.
    /// </summary>
    private void init()
    {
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
        // Draws without replacement, moving the last live value into the picked place; Range's
        // upper bound is exclusive. With three slots, picking 1 from {0,1,2} leaves {0,2}, picking
        // 0 leaves {2}, and the result is {1,0,2}.
        while (length < num[_currentStep])
        {
            int range = num[_currentStep] - length;

            pick = UnityEngine.Random.Range(0, range);
            result[index++] = original[pick];
            length++;
            original[pick] = original[range - 1];
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            print("随机后" + result[i]);
        }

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


    [Obsolete]
    private void Update()
    {

    }
}
