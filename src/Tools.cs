/*
 * Serves as a shared helper component for the game: loadAllJson fills the config dictionaries from
 * JSON text assets under Resources/config, loadAllSprite and loadAllAudio cache sprite atlases and
 * voice clips, and the other methods build UI from prefabs, play sounds, shuffle and pick random
 * values, deep-copy objects and drive the step-by-step guide overlay. loadAllAudio reads its name
 * list from constConfig[0], so loadAllJson must run first, and playAudio only finds clips that
 * loadAllAudio has stored. Audio and guide effects read the mainGame component on the same
 * GameObject, and the fades and tips run as coroutines on this component, so it has to stay active
 * while they play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;
using Wind.Advertisements.Android;
using Newtonsoft.Json;
using TMPro;

public class Tools : MonoBehaviour
{
    /// <summary>
    /// Callback that loadBlack runs while the screen is fully covered.
    /// </summary>
    public delegate void DelegateDone();
    /// <summary>
    /// Button handler type for setADialog; one is expected for each answer.
    /// </summary>
    public delegate void dialogCallback();

    //常量,所有数据
    public Dictionary<int, Tools> constConfig = new Dictionary<int, Tools>();
    /// <summary>
    /// Each config dictionary is keyed by the integer ids in its JSON file, and loadAllJson
    /// replaces these empty initial instances.
    /// </summary>
    public Dictionary<int, card> cardConfig = new Dictionary<int, card>();
    public Dictionary<int, skill> skillConfig = new Dictionary<int, skill>();
    public Dictionary<int, player> playerConfig = new Dictionary<int, player>();
    public Dictionary<int, enemy> enemyConfig = new Dictionary<int, enemy>();
    public Dictionary<int, talk> talkConfig = new Dictionary<int, talk>();
    public Dictionary<int, events> eventConfig = new Dictionary<int, events>();
    public Dictionary<int, guide> guideConfig = new Dictionary<int, guide>();

    //音频放入字典
    public Dictionary<string, AudioClip> audioLoad = new Dictionary<string, AudioClip>();

    //随机池
    public string[] voicePool;
    public int[] randGoodsPool;
    public int[] randStatePool;
    public int[] randWorryPool;
    public int[] randToyPool;
    public int[] randCommonEnemyPool;
    public int[] randBossEnemyPool;
    public int[] randSkillPool;

    // Building ids offered after a road beside 1, 2, 3 and 5: rest, event and shop.
    public int[] extraBuildIds = { -1, 0, 4 };

    //图集
    public SpriteAtlas cardImage;
    public SpriteAtlas buildImage;
    public SpriteAtlas qitaImage;
    public SpriteAtlas faceImage;
    public SpriteAtlas weaponImage;
    public SpriteAtlas skillImage;
    public SpriteAtlas eventImage;
    public SpriteAtlas uiImage;

    //---------------------
    public GameObject black;

    //引导
    public GameObject guideNode;
    /// <summary>
    /// guideLight and guideButton are always moved and sized together, so the button covers the
    /// highlighted area.
    /// </summary>
    public GameObject guideLight;
    public GameObject guideButton;
    public GameObject guideTalkNode;
    public TextMeshProUGUI guideTalkText;
    public TextMeshProUGUI guideTalkButtonText;
    public GameObject guideTalkButton;

    // 文本配置
    private TextAsset getJsonFile(string path)
    {
        // A missing asset yields null here, so the .text read in loadAllJson throws a
        // NullReferenceException.
        return Resources.Load(path) as TextAsset;
    }


    public void loadAllSprite()
    {
        //图集

        cardImage = Resources.Load("image/card/card") as SpriteAtlas;
        buildImage = Resources.Load("image/building/building") as SpriteAtlas;
        faceImage = Resources.Load("image/face/face") as SpriteAtlas;
        weaponImage = Resources.Load("image/weapon/weapon") as SpriteAtlas;
        skillImage = Resources.Load("image/skill/skill") as SpriteAtlas;
        eventImage = Resources.Load("image/event/event") as SpriteAtlas;
        uiImage = Resources.Load("image/ui/ui") as SpriteAtlas;
    }

    public void loadAllJson()
    {
        // A malformed or missing file stops the whole method, leaving the later dictionaries at
        // their previous contents.
        constConfig = JsonConvert.DeserializeObject<Dictionary<int, Tools>>(getJsonFile("config/const").text);
        cardConfig = JsonConvert.DeserializeObject<Dictionary<int, card>>(getJsonFile("config/card").text);
        skillConfig = JsonConvert.DeserializeObject<Dictionary<int, skill>>(getJsonFile("config/skill").text);
        playerConfig = JsonConvert.DeserializeObject<Dictionary<int, player>>(getJsonFile("config/player").text);
        enemyConfig = JsonConvert.DeserializeObject<Dictionary<int, enemy>>(getJsonFile("config/enemy").text);
        talkConfig = JsonConvert.DeserializeObject<Dictionary<int, talk>>(getJsonFile("config/talk").text);
        eventConfig = JsonConvert.DeserializeObject<Dictionary<int, events>>(getJsonFile("config/event").text);
        guideConfig = JsonConvert.DeserializeObject<Dictionary<int, guide>>(getJsonFile("config/guide").text);

    }

    public void loadAllAudio()
    {
        // Needs loadAllJson to have run, since voicePool comes from the entry with id 0.
        for (int i = 0; i < constConfig[0].voicePool.Length; i++)
        {
            AudioClip clip = Resources.Load("voice/" + constConfig[0].voicePool[i]) as AudioClip;
            // Dictionary.Add throws on a repeated name, so a duplicate in voicePool or a second
            // call to this method fails.
            audioLoad.Add(constConfig[0].voicePool[i], clip);
        }
    }

    //开始播放某音频
    public AudioSource playAudio(String key, bool isBgm = false, float volume = 1)
    {
        // Each call adds a new AudioSource component, so several sounds can overlap; a missing key
        // throws KeyNotFoundException.
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = audioLoad[key];
        source.loop = isBgm;
        // Pitch follows the game speed, so sounds play faster when gameTimeScale is raised.
        source.pitch = GetComponent<mainGame>().gameTimeScale;
        if (isBgm)
        {
            source.volume = volume * GetComponent<mainGame>().bgmVolume;
        }
        else
        {
            source.volume = volume * GetComponent<mainGame>().sfxVolume;
            // Only sound effects remove themselves after the clip length; a looping BGM source
            // stays until the caller destroys or stops the returned source.
            Destroy(source, source.clip.length);
        }

        source.Play();

        return source;
    }

    // A sprite from the atlas of an image folder.
    public Sprite loadImage(string folder, string name)
    {
        // Loads the atlas at image/<folder>/<folder> on each call; for example folder card gives
        // image/card/card, the same asset that loadAllSprite keeps in cardImage.
        return (Resources.Load("image/" + folder + "/" + folder) as SpriteAtlas).GetSprite(name);
    }

    //随机数组
    public int[] RandomSortArray(int[] array)
    {
        // Copies the input into a list, so the passed array keeps its order.
        return RandomSortList(new List<int>(array)).ToArray();
    }

    //加载预制体
    public GameObject loadPrefab(string path)
    {
        return Resources.Load("prefab/" + path) as GameObject;
    }


    //数组返回下标
    public int getIndex(int num, int[] arr)
    {
        // Returns the first matching position, e.g. 4 in { -1, 0, 4 } gives 2, or -1 when absent.
        for (int i = 0; i < arr.Length; i++)
        {
            if (num == arr[i])
            {
                return i;
            }
        }
        return -1;
    }


    //修改文本
    public string changeString(string ori, string[] key, string[] num)
    {
        // key and num are paired by index, so num needs at least as many entries as key.
        for (int i = 0; i < key.Length; i++)
        {


            // Splitting on the key and rejoining all parts after the first swaps only the first
            // occurrence: "deal {a} then {a}" with key {a} and num 5 splits into "deal ", " then
            // ", "" and becomes "deal 5 then {a}".
            var parts = ori.Split(new string[] { key[i] }, StringSplitOptions.None);

            if (parts.Length > 1)
            {
                ori = parts[0] + num[i] + string.Join(key[i], parts, 1, parts.Length - 1);
            }
            else
            {
                // The key was not found, so the text stays unchanged.
                ori = parts[0];
            }

        }

        return ori;
    }

    //随机列表
    public List<T> RandomSortList<T>(List<T> ListT)
    {
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            // Inserting each item at a random slot among Count + 1 positions shuffles the list:
            // with a, b, c, item b goes before or after a, then c lands in one of three gaps.
            newList.Insert(random.Next(newList.Count + 1), item);
        }
        return newList;
    }

    //创建并挂载控件到居中
    public GameObject setAObject(GameObject prefab, Transform parent, Vector2 pos)
    {
        GameObject o = Instantiate(prefab);
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        o.transform.SetParent(parent, false);
        // The prefab must have a RectTransform, since the position is set as an anchored UI
        // offset.
        o.GetComponent<RectTransform>().anchoredPosition = pos;
        return o;
    }


    /// <summary>
    /// The screen goes black over 0.5 s, callback runs while it is covered, and after 0.5 s more
    /// unused assets are unloaded and the screen fades back in over 0.5 s, about 1.5 s in all.
    /// </summary>
    public void loadBlack(DelegateDone callback)
    {
        black.SetActive(true);
        DOTweenModuleUI.DOFade(black.GetComponent<Image>(), 1, 0.5f);
        StartCoroutine(go());
        IEnumerator go()
        {
            // WaitForSeconds uses scaled time, so the sequence stalls while Time.timeScale is 0.
            yield return new WaitForSeconds(0.5f);
            callback();
            yield return new WaitForSeconds(0.5f);

            // Runs after the callback so that assets it stopped referencing can be freed.
            Resources.UnloadUnusedAssets();

            DOTweenModuleUI.DOFade(black.GetComponent<Image>(), 0, 0.5f);
            yield return new WaitForSeconds(0.5f);
            black.SetActive(false);
        }
    }



    //深度复制类
    public object CopyObject(object obj)
    {
        if (obj == null) return null;

        object target;

        var type = obj.GetType();
        // A boxed value type is returned as is, since reading it already gave a copy.
        if (type.IsValueType)
        {
            target = obj;
        }
        else
        {
            // The type needs a public parameterless constructor, or Activator.CreateInstance
            // throws.
            target = Activator.CreateInstance(type);
            // GetMembers without flags returns only public members, so private fields keep their
            // constructed values.
            foreach (var member in type.GetMembers())
            {
                if (member.MemberType == System.Reflection.MemberTypes.Field)
                {
                    var fieldInfo = (System.Reflection.FieldInfo)member;
                    var value = fieldInfo.GetValue(obj);
                    // Types that implement ICloneable copy themselves: strings and arrays are
                    // cloned this way, and array elements are not deep-copied.
                    if (value is ICloneable)
                    {
                        fieldInfo.SetValue(target, (value as ICloneable).Clone());
                    }
                    else
                    {
                        fieldInfo.SetValue(target, CopyObject(value));
                    }
                }
                else if (member.MemberType == System.Reflection.MemberTypes.Property)
                {
                    var propertyInfo = (System.Reflection.PropertyInfo)member;
                    // Read-only properties are skipped, since they cannot be assigned on the new
                    // instance.
                    if (propertyInfo.GetSetMethod(false) != null)
                    {
                        // A property whose read or write throws, such as an indexer read with no
                        // arguments, keeps the value the new instance was built with.
                        try
                        {
                            var value = propertyInfo.GetValue(obj, null);
                            if (value is ICloneable)
                            {
                                propertyInfo.SetValue(target, (value as ICloneable).Clone(), null);
                            }
                            else
                            {
                                propertyInfo.SetValue(target, CopyObject(value), null);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        return target;
    }



    //弹窗
    public void setADialog(Transform t, string des, string[] answer, dialogCallback[] callback)
    {
        GameObject node = setAObject(loadPrefab("dialog"), t, new Vector2(0, 0));
        node.transform.Find("des").GetComponent<Text>().text = des;
        // One answer uses the middle button, two use the left and right buttons, and any other
        // count uses all three, reading answer and callback at indices 0 to 2.
        if (answer.Length == 1)
        {
            node.transform.Find("buttonM").gameObject.SetActive(true);
            node.transform.Find("buttonM").GetComponentInChildren<Text>().text = answer[0];
            node.transform.Find("buttonM").GetComponent<Button>().onClick.AddListener(delegate
            {
                // Each button runs its callback first and then destroys the dialog, so a callback
                // can still use the node.
                callback[0]();
                Destroy(node);
            });
        }
        else if (answer.Length == 2)
        {
            node.transform.Find("buttonL").gameObject.SetActive(true);
            node.transform.Find("buttonR").gameObject.SetActive(true);
            node.transform.Find("buttonL").GetComponentInChildren<Text>().text = answer[0];
            node.transform.Find("buttonR").GetComponentInChildren<Text>().text = answer[1];
            // The two buttons are placed symmetrically, 110 units left and right of centre and 100
            // below it.
            node.transform.Find("buttonL").GetComponent<RectTransform>().anchoredPosition = new Vector2(-110.0f, -100.0f);
            node.transform.Find("buttonR").GetComponent<RectTransform>().anchoredPosition = new Vector2(110.0f, -100.0f);
            node.transform.Find("buttonL").GetComponent<Button>().onClick.AddListener(delegate
            {
                callback[0]();
                Destroy(node);
            });
            node.transform.Find("buttonR").GetComponent<Button>().onClick.AddListener(delegate
            {
                callback[1]();
                Destroy(node);
            });
        }
        else
        {
            node.transform.Find("buttonL").gameObject.SetActive(true);
            node.transform.Find("buttonM").gameObject.SetActive(true);
            node.transform.Find("buttonR").gameObject.SetActive(true);
            node.transform.Find("buttonL").GetComponentInChildren<Text>().text = answer[0];
            node.transform.Find("buttonM").GetComponentInChildren<Text>().text = answer[1];
            node.transform.Find("buttonR").GetComponentInChildren<Text>().text = answer[2];
            node.transform.Find("buttonL").GetComponent<Button>().onClick.AddListener(delegate
            {
                callback[0]();
                Destroy(node);
            });
            node.transform.Find("buttonM").GetComponent<Button>().onClick.AddListener(delegate
            {
                callback[1]();
                Destroy(node);
            });
            node.transform.Find("buttonR").GetComponent<Button>().onClick.AddListener(delegate
            {
                callback[2]();
                Destroy(node);
            });
        }
    }

    public void showTips(string s, Transform father)
    {
        // The tip appears 200 units above the parent's centre and needs a CanvasGroup for the
        // fade.
        GameObject node = setAObject(loadPrefab("tips"), father, new Vector2(0, 200));
        node.GetComponentInChildren<Text>().text = s;
        StartCoroutine(go());

        IEnumerator go()
        {
            // Shows for 1 s, fades out over 1 s, then is destroyed.
            yield return new WaitForSeconds(1f);
            DOTweenModuleUI.DOFade(node.GetComponent<CanvasGroup>(), 0, 1f);
            yield return new WaitForSeconds(1f);
            Destroy(node);
        }
    }

    public void goGuide(int guideNum)
    {
        guideNode.SetActive(true);
        // Clearing listeners first stops handlers from the previous step from firing again when
        // talk chains into the next step.
        guideButton.GetComponent<Button>().onClick.RemoveAllListeners();
        guideTalkButton.GetComponent<Button>().onClick.RemoveAllListeners();
        // With an attached UI path, pos, size and talkPos are offsets from that element; without
        // one they are absolute anchored values.
        if (guideConfig[guideNum].attachUI != "")
        {
            // The path is looked up under this object's transform; a missing path makes now null
            // and the next line throws.
            var now = transform.Find(guideConfig[guideNum].attachUI);
            guideLight.transform.position = guideButton.transform.position = new Vector2(now.position.x + guideConfig[guideNum].pos[0], now.position.y + guideConfig[guideNum].pos[1]);
            RectTransform rt = guideLight.GetComponent<RectTransform>();
            RectTransform rt2 = guideButton.GetComponent<RectTransform>();
            // The highlight matches the target's size plus the configured padding, e.g. a 200 x 80
            // element with size { 20, 20 } gives 220 x 100.
            Vector2 v = new Vector2(now.GetComponent<RectTransform>().sizeDelta.x + guideConfig[guideNum].size[0], now.GetComponent<RectTransform>().sizeDelta.y + guideConfig[guideNum].size[1]);
            rt2.sizeDelta = v;
            rt.sizeDelta = v;
            guideLight.GetComponent<RectTransform>().rotation = guideButton.GetComponent<RectTransform>().rotation = now.GetComponent<RectTransform>().rotation;
            guideTalkNode.transform.position = new Vector2(now.position.x + guideConfig[guideNum].talkPos[0], now.position.y + guideConfig[guideNum].talkPos[1]);
            // When the step has no talk button text, clicking the highlighted area itself advances
            // the guide.
            if (guideConfig[guideNum].talkButtonText == "")
            {
                guideButton.GetComponent<Button>().onClick.AddListener(delegate
                {
                    talk();
                });
            }
        }
        else
        {
            RectTransform rt = guideLight.GetComponent<RectTransform>();
            RectTransform rt2 = guideButton.GetComponent<RectTransform>();
            Vector2 v = new Vector2(guideConfig[guideNum].pos[0], guideConfig[guideNum].pos[1]);
            rt2.anchoredPosition = v;
            rt.anchoredPosition = v;
            v = new Vector2(guideConfig[guideNum].size[0], guideConfig[guideNum].size[1]);
            rt2.sizeDelta = v;
            rt.sizeDelta = v;
            guideLight.GetComponent<RectTransform>().rotation = guideButton.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, 0);
            guideTalkNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(guideConfig[guideNum].talkPos[0], guideConfig[guideNum].talkPos[1]);
        }
        guideTalkText.text = guideConfig[guideNum].dialog;

        // A non-empty label means the player advances with the talk button instead of the
        // highlighted area.
        if (guideConfig[guideNum].talkButtonText != "")
        {
            guideTalkButton.SetActive(true);
            guideTalkButtonText.text = guideConfig[guideNum].talkButtonText;
            guideTalkButton.GetComponent<Button>().onClick.AddListener(delegate
            {
                talk();
            });
        }
        else
        {
            guideTalkButton.SetActive(false);
        }


        // Local function that captures guideNum, so each listener applies the effect of the step
        // it was added for.
        void talk()
        {
            playAudio("click", false, 1);

            if (guideConfig[guideNum].effect != "")
            {
                switch (guideConfig[guideNum].effect)
                {
                    // start and start2 both call startButton.
                    case "start":
                        GetComponent<mainGame>().startButton();
                        break;
                    case "start2":
                        GetComponent<mainGame>().startButton();
                        break;
                    case "pause":
                        GetComponent<mainGame>().pauseGame(1);
                        break;
                    case "endPause":
                        GetComponent<mainGame>().pauseGame(-1);
                        break;
                    case "step1":
                        GetComponent<mainGame>().guideStep = 1;
                        // The guide step is saved under the key guideStep with mainGame's
                        // settings, so progress is kept between sessions.
                        ES3.Save("guideStep", GetComponent<mainGame>().guideStep, GetComponent<mainGame>().settings);
                        GetComponent<mainGame>().pauseGame(-1);
                        break;
                    case "step2":
                        GetComponent<mainGame>().guideStep = 2;
                        ES3.Save("guideStep", GetComponent<mainGame>().guideStep, GetComponent<mainGame>().settings);
                        break;
                    case "step3":
                        GetComponent<mainGame>().guideStep = 3;
                        ES3.Save("guideStep", GetComponent<mainGame>().guideStep, GetComponent<mainGame>().settings);
                        GetComponent<mainGame>().pauseGame(-1);
                        break;
                    case "step4":
                        GetComponent<mainGame>().guideStep = 4;
                        ES3.Save("guideStep", GetComponent<mainGame>().guideStep, GetComponent<mainGame>().settings);
                        GetComponent<mainGame>().pauseGame(-1);
                        break;
                }
            }

            // A next value of -1 ends the chain and hides the overlay; any other value opens that
            // step through goGuide.
            if (guideConfig[guideNum].next != -1)
            {
                goGuide(guideConfig[guideNum].next);
            }
            else
            {
                guideNode.SetActive(false);
            }
        }

    }


    //不重复随机数
    public int[] MyRandom(int[] nums, int count)
    {
        // Asking for more items than exist logs an error and returns null, so callers must handle
        // null.
        if (count > nums.Length)
        {
            Debug.LogError("要取的个数大于数组长度！");
            return null;
        }
        int[] ints = new int[count];
        // Picks by position rather than by value, so repeated values in nums can appear more than
        // once in the result.
        List<int> intList = new List<int>();
        int index = 0;
        for (int i = 0; i < nums.Length; i++)
        {
            intList.Add(i);
        }
        int i2 = 0;
        // Runs exactly count times: for nums { 10, 20, 30 } and count 2, picking positions 1 then
        // 0 yields { 20, 10 } and stops with one position left.
        while (intList.Count > nums.Length - count)//当剩余数组的长度小于nums.Length-count时结束循环
        {
            index = UnityEngine.Random.Range(0, intList.Count);//获取随机生成的int列表的下标
            ints[i2] = nums[intList[index]];
            // Removing by value is correct here because the list holds distinct positions.
            intList.Remove(intList[index]);
            i2++;
        }
        return ints;
    }

}
