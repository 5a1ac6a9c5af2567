/*
 * Runs the same listen-and-pick round for Character_ShuYe slots, with SetAnim on the Animator
 * selecting the reaction and a second legacy Animation, playerTwo, for extra clips. GameStartFunc
 * loads names and voices from GameData, and the CurrentStep setter slices each step's names and,
 * for step 0, fills the slots. DoRightCheck and animEnd advance through targets and steps.
 * MiddleEnd and GameEndAudio snap playerTwo back to its init frame. After the last step the setter
 * schedules the video directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class GameManage_ShuYe : SerializedMonoBehaviour
{
    public static GameManage_ShuYe instance;
    public List<Character_ShuYe> allCharacters = new List<Character_ShuYe>();

    public Animator player;
    /// <summary>
    /// Separate from player; playAnimation drives it by clip name, and MiddleEnd and GameEndAudio
    /// reset it to "init".
    /// </summary>
    public Animation playerTwo;

    public AudioManager AudioPlayer;
    public Dictionary<string, AudioClip> AudioClips;

    public int _currentStep;
    public List<string> Characters = new List<string>();
    public List<string> repareChar = new List<string>();
    public string RightCharacter;

    public List<CharacterData> CharacterDatas;

    public GameData data;

    /// <summary>
    /// Set only by DoRightCheck, so animStart before any right pick throws.
    /// </summary>
    private Character_ShuYe rightCharacter;

    public Material[][] YanSe;

    public string[] names;

    public int[] num;

    public GameObject End;

    public List<GameObject> flag = new List<GameObject>();

    public float waitTime;
    public float waitTimeEnd;

    public Canvas[] cs;
    public GameObject GameEnd;

    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach(e => { e.gameObject.SetActive(false); });

        CharacterDatas = data.Characters.Select(e => e).ToList();
        CharacterDatas.ForEach(e =>
        {
            if (!AudioClips.ContainsKey(e.CharacterName))
            {
                AudioClips.Add(e.CharacterName, e.CharAudio);
            }
        });
        Characters = CharacterDatas.Select(e => e.CharacterName).ToList();
        // Must follow filling Characters, because step 0 chooses RightCharacter from it before the
        // prompt below is looked up.
        CurrentStep = 0;
        Character_ShuYe.Responding = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }

    public IEnumerator Responding()
    {
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character_ShuYe.Responding = true;
    }


    public void TryAgain()
    {
        // Replays only when input is open, SetAnim is 0, IsPlay is false and a target remains;
        // otherwise it only logs.
        if (Character_ShuYe.Responding && player.GetInteger("SetAnim") == 0 && !Character_ShuYe.IsPlay &&
            !RightCharacter.IsNullOrWhitespace())
        {
            Character_ShuYe.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);

            StartCoroutine(Responding());
        }
        else
        {
            Debug.Log("动画播放中或者正在读" + Character_ShuYe.Responding + "--" + player.GetInteger("SetAnim"));
        }
    }

    public void animEnd()
    {
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }

        player.SetInteger("SetAnim", 0);
        Character_ShuYe.IsPlay = false;

        // Active slots remain, so the new target is announced; with none left the step advances
        // through the setter.
        if (allCharacters.Find(e => e.gameObject.activeSelf) != null)
        {
            Character_ShuYe.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);

            StartCoroutine(Responding());
        }
        else
        {
            CurrentStep++;
        }
    }

    public void playAnimation(string name)
    {
        playerTwo.Play(name);
    }

    public void animStart()
    {
        // Only closes the picked character; no clip or speed change happens here.
        rightCharacter.Close();
    }


    public void animStartAndEnd()
    {
        animStart();
        animEnd();
    }

    public void PlayAudioClip(AudioClip clip)
    {
        AudioPlayer.Play(clip, null);
    }

    void PlayAudioClip2(AudioClip clip)
    {
        AudioPlayer.Play2(clip);
    }

    void Start()
    {
        allCharacters.ForEach(e => { e.gameObject.SetActive(false); });
    }

    public void StartGame()
    {
        Character_ShuYe.IsPlay = false;
        AudioPlayer.Play(AudioClips["play1"],
            () => { AudioPlayer.Play(AudioClips["play2"], GameStartFunc); });
    }

    public void MiddleEnd()
    {
        // Poses playerTwo at the first frame of "init" before the next target is chosen and
        // spoken.
        playerTwo.Play("init");
        playerTwo.Sample();
        playerTwo.Stop();
        player.SetInteger("SetAnim", 0);
        UpdateRightChar();
        Character_ShuYe.Responding = false;
        Character_ShuYe.IsPlay = false;
        PlayAudioClip(AudioClips[RightCharacter]);

        StartCoroutine(Responding());
    }

    public void playMidAudio()
    {
        // init indexes repareChar by position, so it runs before MiddleEnd removes the next
        // target.
        init();
        if (names.Length > 0)
        {
            PlayAudioClip(AudioClips[names[_currentStep]]);
        }
    }

    IEnumerator playMidAudioAndEnd()
    {
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
    }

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

                // The sum of earlier num entries is the offset; num = {2, 3}, step 1 takes
                // Characters[2..4].
                repareChar = Characters.GetRange(sum, num[_currentStep]);

                if (_currentStep > 0)
                {
                    // Later steps wait on the ToLook trigger; slot setup and target choice are
                    // left to playMidAudio and MiddleEnd.
                    Character_ShuYe.IsPlay = true;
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
                // After the last step the video starts waitTimeEnd seconds later.
                Invoke("PlayVideo",waitTimeEnd);

            }
        }
    }

    public void Back()
    {
        MoviePlayerManager_game.Instance.player.targetTexture = null;
        MoviePlayerManager_game.Instance.MovieScreen.texture = null;
        // These references are cleared so UnloadUnusedAssets can free the video textures.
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
        MoviePlayerManager_game.Instance.PlayVideoByVideoPath(()=>GameEndAudio());
    }

    void GameEndAudio()
    {
        playerTwo.Play("init");
        playerTwo.Sample();
        playerTwo.Stop();
        flag.ForEach(e=>e.gameObject.SetActive(true));
        if (End != null)
        {
            End.SetActive(true);
        }
        GameEndFunc();
    }

    void GameEndFunc()
    {
        GameEnd.SetActive(true);
    }
    public void InitScene()
    {
        SceneManager.LoadScene("scene");
    }

    internal void DoWrongCheck()
    {
        player.SetInteger("SetAnim", 99);
    }

    internal void DoRightCheck(Character_ShuYe flag)
    {
        int sum = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }

        int index = allCharacters.FindIndex(e => e == flag);

        // Unique per slot and step: num = {2, 3}, step 1, slot 0 gives 0 + 1 + 2 = 3.
        player.SetInteger("SetAnim", index + 1 + sum);
            rightCharacter = flag;
            UpdateRightChar();
    }

    private void UpdateRightChar()
    {
        if (repareChar.Count > 0)
        {
            System.Random random = new System.Random();
            string temp = repareChar[random.Next(repareChar.Count)];
            // Removes the first match; an empty list leaves "" as the target, which stops
            // TryAgain.
            repareChar.Remove(temp);
            RightCharacter = temp;
        }
        else
        {
            RightCharacter = "";
        }
    }

    /// <summary>
    /// Shuffles slot order with a partial Fisher–Yates draw and gives slot i the name and sprite at
    /// result[i], the sprite offset by the step's start.
    /// </summary>
    void init()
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
        int r = 0, n = 0;
        int j = 0;

        while (n < num[_currentStep])
        {
            int k = num[_currentStep] - n;
            r = UnityEngine.Random.Range(0, k);
            result[j++] = original[r];
            n++;
            // The last unpicked value moves into the drawn hole, so each index appears once in
            // result.
            original[r] = original[k - 1];
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            print("随机后" + result[i]);
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            allCharacters[i].Init(repareChar[result[i]], CharacterDatas[result[i] + sum].NormalSpritePath);
            allCharacters[i].gameObject.SetActive(true);
        }
    }

    Texture loadFile(string filePath, int width, int height)
    {
        FileStream fs = new FileStream(filePath, FileMode.Open);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] buffer = new byte[fs.Length];
        fs.Read(buffer, 0, (int) fs.Length);
        fs.Flush();
        fs.Close();
        Texture2D tex = new Texture2D(width, height);
        // LoadImage replaces the given size with that of the decoded image.
        tex.LoadImage(buffer);
        return tex;
    }


    void Update()
    {
    }
}
