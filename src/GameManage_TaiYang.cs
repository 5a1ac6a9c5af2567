/*
 * Runs a round-based game of picking named characters. Two intro clips lead into setup, which
 * splits the character list into back-to-back groups sized by num, lays out a shuffled group and
 * speaks a randomly drawn target name. A correct pick sets the player Animator's SetAnim integer.
 * When animStart and animEnd run, they hide the picked character and then either announce the next
 * target or advance CurrentStep. The static Responding and IsPlay flags on Character_TaiYang
 * decide when a prompt may be replayed. After the last group, a video plays and its callback shows
 * the end objects and the HuaPen items.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Sirenix.Utilities;
using UnityEngine.SceneManagement;

public class GameManage_TaiYang : SerializedMonoBehaviour
{
    /// <summary>
    /// Slots for on-screen characters, filled in order by init. It needs at least num[step]
    /// entries, and one more on step 1, where slot 0 is skipped.
    /// </summary>
    public List<Character_TaiYang> allCharacters = new List<Character_TaiYang>(); 
    public List<string> Characters = new List<string>();
    /// <summary>
    /// Names still to be asked in the current group. The CurrentStep setter refills it, and
    /// UpdateRightChar removes one name per draw.
    /// </summary>
    public List<string> repareChar = new List<string>();
    public List<GameObject> HuaPen = new List<GameObject>();
    public static GameManage_TaiYang instance;
    public Animator player;
    public AudioManager AudioPlayer;
    /// <summary>
    /// Keys are clip names: "play1", "play2", each character name and the entries of names.
    /// GameStartFunc adds a character clip only when its name is not yet a key, so a repeated name
    /// keeps its first clip.
    /// </summary>
    public Dictionary<string, AudioClip> AudioClips;
    public int _currentStep = 0;
    public string RightCharacter;
    public List<CharacterData> CharacterDatas;
    public GameData data;
    Character_TaiYang rightCharacter;
    public Material[][] YanSe;

    public string[] names;
    /// <summary>
    /// Group sizes in step order. Groups are cut from Characters one after another, so the sizes
    /// must not add up to more than the character count.
    /// </summary>
    public int[] num;
    public GameObject End;
    public float waitTime;
    public float waitTimeEnd;
    public void GameStartFunc()
    {
        instance = this;
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
        for (int i = 0; i < huaM.Length; i++)
        {
            huaM[i].GetComponent<MeshRenderer>().material = TargetM[7];
        }
        // Shallow copy, so setup works on its own list object rather than on data.Characters.
        CharacterDatas = data.Characters.Select(e => e).ToList();

        CharacterDatas.ForEach(e =>
        {
            if (!AudioClips.ContainsKey(e.CharacterName))
            {
                AudioClips.Add(e.CharacterName, e.CharAudio);
            }
        });
        Characters = CharacterDatas.Select(e => e.CharacterName).ToList();
        // Step 0 is set before the prompt plays because the setter's init and UpdateRightChar
        // choose RightCharacter; the lookup below depends on it.
        CurrentStep = 0;

        Character_TaiYang .Responding = false;
        PlayAudioClip(AudioClips[RightCharacter]);
        StartCoroutine(Responding());
    }
    public IEnumerator Responding()
    {
        // Blocks input for the full length of the prompt clip. If RightCharacter changes during
        // the wait, the length comes from the new clip.
        yield return new WaitForSeconds(AudioClips[RightCharacter].length);
        Character_TaiYang.Responding = true;
    }
    public void TryAgain()
    {
        // Replays the prompt only when nothing else is in progress: no prompt still playing,
        // SetAnim back at 0, IsPlay clear and a target set. Otherwise it only logs the state.
        if (Character_TaiYang.Responding && player.GetInteger("SetAnim") == 0 && !Character_TaiYang.IsPlay && !RightCharacter.IsNullOrWhitespace())
        {
            Character_TaiYang.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
        else
        {
            Debug.Log("动画播放中或者正在读" + Character_TaiYang.Responding + "--" + player.GetInteger("SetAnim"));
        }
    }

    public void animEnd()
    {
        if (rightCharacter != null)
        {
            rightCharacter.Hide();
        }
        player.SetInteger("SetAnim", 0);
        Character_TaiYang.IsPlay = false;
        // No active slot means the group is finished, so the step advances. Otherwise the target
        // that DoRightCheck already drew is announced.
        if (allCharacters.Find(e => e.gameObject.activeSelf) == null)
        {
            CurrentStep++;
        }
        else
        {
            Character_TaiYang.Responding = false;
            PlayAudioClip(AudioClips[RightCharacter]);
            StartCoroutine(Responding());
        }
    }

    public void animStart()
    {
        // rightCharacter is dereferenced without a check, so this must run only after DoRightCheck
        // has set it.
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

    private void PlayAudioClip2(AudioClip clip)
    {
        AudioPlayer.Play2(clip);
    }
    void Start()
    {
        allCharacters.ForEach(e => e.gameObject.SetActive(false));
    }
    public void StartGame()
    {
        Character_TaiYang.IsPlay = false;
        // Chains both intro clips through completion callbacks, so GameStartFunc runs only after
        // both have finished.
        AudioPlayer.Play(AudioClips["play1"], () =>
        {
            AudioPlayer.Play(AudioClips["play2"], GameStartFunc);
        });
    }


    //游戏中间结束
    public void MiddleEnd()
    {
        player.SetInteger("SetAnim", 0);

        // Draws the target from the group that init has just laid out. It must come after init,
        // because init reads repareChar by index and UpdateRightChar removes an entry.
        UpdateRightChar();

        Character_TaiYang.Responding = false;
        Character_TaiYang.IsPlay = false;
        PlayAudioClip(AudioClips[RightCharacter]);

        StartCoroutine(Responding());
    }
    //游戏中间播放音频
    public void playMidAudio()
    {
        // Lays out the group first, then plays this step's clip. Once names is non-empty, it needs
        // an entry for every step.
        init();
        if (names.Length != 0)
        {
            PlayAudioClip(AudioClips[names[_currentStep]]);
        }
    }
    private IEnumerator playMidAudioAndEnd()
    {
        // Waits waitTime, then keeps the required order: layout through playMidAudio before target
        // selection in MiddleEnd.
        yield return new WaitForSeconds(waitTime);
        playMidAudio();
        MiddleEnd();
    }
    public int CurrentStep
    {
        get
        {
            return _currentStep;
        }
        set
        {
            _currentStep = value;
            // Example with num = {3, 4}: setting 1 gives sum 3 and repareChar = Characters[3..6].
            // Setting 2 equals num.Length, so the end video is scheduled instead.
            if (_currentStep < num.Length)
            {
                int sum = 0;
                for (int i = 0; i < _currentStep; i++)
                {
                    sum += num[i];
                }
                repareChar = Characters.GetRange(sum, num[_currentStep]);

                // Step 0 lays out the group and draws a target at once. Later steps only set
                // IsPlay and fire ToLook, leaving layout and the first prompt to playMidAudio and
                // MiddleEnd.
                if (_currentStep > 0)
                {
                    Character_TaiYang.IsPlay = true;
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
                // Invoke finds PlayVideo by its name string, so renaming that method stops the
                // ending.
                Invoke("PlayVideo", waitTimeEnd);
            }
        }
    }

    public Canvas[] cs;
    public void Back()
    {
        // Drops the movie player's texture references before UnloadUnusedAssets so those textures
        // are no longer referenced when unloading runs.
        MoviePlayerManager_game.Instance.player.targetTexture = null;
        MoviePlayerManager_game.Instance.MovieScreen.texture = null;
        MoviePlayerManager_game.Instance.render = null;
        Resources.UnloadUnusedAssets();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = false;
        }
        // GameObject.Find searches only active objects, so this object must still be active when
        // Back runs.
        GameObject.Find("游戏").SetActive(false);
    }
    public GameObject GameEnd;
    public void PlayVideo()
    {
           // GameEndAudio is passed as the callback, so the end objects appear only when the movie
           // manager invokes it.
           MoviePlayerManager_game.Instance.PlayVideoByVideoPath(GameEndAudio);
    }

    void GameEndAudio()
    {
        if (End!=null)
        {
            End.SetActive(true);
        }
        GameEndFunc();
    }
    private void GameEndFunc()
    {
       HuaPen.ForEach(e => {

           e.gameObject.SetActive(true);
       });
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

    internal void DoRightCheck(Character_TaiYang flag)
    {
        // SetAnim encodes the picked slot across all groups, with sum counting the characters in
        // earlier groups. With num = {3, 4}, step 1 and flag in slot 2, the value is 2 + 1 + 3 =
        // 6. 0 means idle and DoWrongCheck uses 99. The next target is drawn immediately so
        // animEnd can announce it.
        int sum = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }
        var index = allCharacters.FindIndex(e => e == flag);
        player.SetInteger("SetAnim", index+1+sum);
        rightCharacter = flag;
        UpdateRightChar();
    }

    private void UpdateRightChar()
    {
        if (repareChar.Count != 0)
        {
            // Remove takes the first entry that matches by value, so a name listed twice is drawn
            // twice. When the pile is empty, RightCharacter becomes "", which TryAgain treats as
            // having no target.
            var randomSelect = repareChar[new System.Random().Next(repareChar.Count)];
            repareChar.Remove(randomSelect);
            RightCharacter = randomSelect;
        }
        else
        {
            RightCharacter = "";
        }
    }

    public GameObject[] huaM;
    public Material[] TargetM;
    public void HuaChange(int index)
    {
        // Sets a pair of objects: index 3 gives huaM[6] TargetM[3] and huaM[7] TargetM[8]. TargetM
        // needs at least nine materials, and huaM needs at least 2*index+2 objects.
        huaM[index * 2].GetComponent<MeshRenderer>().material = TargetM[index];
        huaM[(index * 2)+1].GetComponent<MeshRenderer>().material = TargetM[8];
    }

    private void init()
    {
        int sum = 0;
        for (int i = 0; i < _currentStep; i++)
        {
            sum += num[i];
        }
        int k = 0;
        // On step 1 the HuaPen objects are hidden and characters shift one slot right (k = 1), so
        // slot 0 stays unused for that group.
        if (_currentStep == 1)
        {
            HuaPen.ForEach(e => {

                e.gameObject.SetActive(false);
            });
            k = 1;
        }
        // Starts at 2, so the first pair keeps its current material.
        for (int i = 2; i < huaM.Length; i++)
        {
            huaM[i].GetComponent<MeshRenderer>().material = TargetM[7];
        }

        int[] original = new int[num[_currentStep]];
        for (int j = 0; j < original.Length; j++)
        {
            original[j] = j;
        }
        int[] result = new int[num[_currentStep]];
        int r;
        int index = 0;
        int cnt = 0;
        // Partial Fisher–Yates shuffle: each pass picks r among the n unused values, records it,
        // then moves the last unused value into slot r. With 3: original {0,1,2}; r=1 yields 1 and
        // original becomes {0,2,2}; r=0 yields 0, leaving {2,2}; the last pass yields 2, so result
        // is {1,0,2}.
        while (cnt < num[_currentStep])
        {
            int n = num[_currentStep] - cnt;
            r = UnityEngine.Random.Range(0, n);
            result[index++] = original[r];
            cnt++;
            original[r] = original[n - 1];
        }
        for (int i = 0; i < num[_currentStep]; i++)
        {
            print("随机后" + result[i]);
        }

        for (int i = 0; i < num[_currentStep]; i++)
        {
            // repareChar[result[i]] and CharacterDatas[result[i] + sum] name the same character
            // only while repareChar is the untouched slice. This is why init runs before
            // UpdateRightChar.
            allCharacters[i+k].Init(repareChar[result[i]], CharacterDatas[result[i] + sum].NormalSpritePath);
            allCharacters[i+k].gameObject.SetActive(true);
        }
    }
    Texture loadFile(string filePath, int width, int height)
    {
        // Reads the whole file into memory. LoadImage then replaces the given width and height
        // with the image's own size.
        FileStream fileStream = new FileStream(filePath, FileMode.Open);
        fileStream.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fileStream.Length];
        fileStream.Read(bytes, 0, (int)fileStream.Length);
        fileStream.Flush();
        fileStream.Close();
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(bytes);
        return texture;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
