/*
 * Caches assets from Resources by path in static dictionaries, so repeated loads of a path return
 * the same asset. A failed load is logged and returns null without being cached. All state is
 * static, so every instance shares the caches, and Awake on any instance empties them. On a
 * low-memory event the caches are dropped, unused assets are unloaded, and IsCalledLowMemory makes
 * the async loaders wait in 0.1-second real-time steps until that unload completes. The prefab
 * helpers build paths in one shared StringBuilder, and all loaders write the shared temporary
 * fields.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;


#region Comment Zone
/* 
 * ResourceManager StringBuilder can only be used in resource manager.
 * So, don't recommend using this class together with another call.
 * 
 */
#endregion

/// <summary>
/// Resource loading managers
/// 
/// recommend using this class at Boot function
/// </summary>
public class ResourceManager : MonoBehaviour
{
    private static Dictionary<string, Material> _materials = new Dictionary<string, Material>();
    private static Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    private static Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
    private static Dictionary<string, GameObject> _gameObjects = new Dictionary<string, GameObject>();

    /// <summary>
    /// Shared by the prefab helpers; each clears it before returning, so one call's path never
    /// carries into the next.
    /// </summary>
    private static StringBuilder _stringBuilder = new StringBuilder();

    public const string EFFECT_PATH_COMMON = "EffectPrefab/0. Common/";
    public const string EFFECT_PATH_COMMANDER = "EffectPrefab/1. Commander/";
    public const string EFFECT_PATH_SHIELD = "EffectPrefab/2. Shield/";
    public const string EFFECT_PATH_UNIT = "EffectPrefab/3. Unit/";
    public const string EFFECT_PATH_ENEMY = "EffectPrefab/4. Enemy/";
    public const string GUI_PATH = "GUI/Prefabs/";

    /// <summary>
    /// One reused wait object; real time, so a paused Time.timeScale does not stall the async
    /// loaders.
    /// </summary>
    private static WaitForSecondsRealtime _wait_resource_time = new WaitForSecondsRealtime(0.1f);
    /// <summary>
    /// Set by OnLowMemory and cleared only when the forced unload completes; the async loaders poll
    /// it.
    /// </summary>
    public static bool IsCalledLowMemory = false;

    /// <summary>
    /// Clearing static caches here means a new instance discards everything any earlier instance
    /// cached.
    /// </summary>
    private void Awake() => Clear();

    private void OnEnable()
    {
        // Subscribes only while enabled, and OnDisable removes it, so a disabled component gets no
        // low-memory callbacks.
        Application.lowMemory += OnLowMemory;
    }

    private void OnDisable()
    {
        Application.lowMemory -= OnLowMemory;
    }

    #region clear functions
    /// <summary>
    /// Materials, sprites and textures are unloaded; GameObjects are only dropped from the cache,
    /// because Resources.UnloadAsset cannot take GameObjects.
    /// </summary>
    private void Clear(bool is_force = false)
    {
        foreach (var data in _materials.Values)
        {
            Resources.UnloadAsset(data);
        }
        foreach (var data in _sprites.Values)
        {
            Resources.UnloadAsset(data);
        }
        foreach (var data in _textures.Values)
        {
            Resources.UnloadAsset(data);
        }
        _materials.Clear();
        _sprites.Clear();
        _textures.Clear();
        _gameObjects.Clear();

        // Only the forced path unloads unused assets, and its completion callback resets
        // IsCalledLowMemory.
        if(is_force)
        {
            Resources.UnloadUnusedAssets().completed += OnClearMemory;
        }
    }
    #endregion

    #region Loading functions
    /// <summary>
    /// 파일을 로드하는 함수들
    /// </summary>
    /// <param name="path"> Load하려는 파일 경로 </param>
    public static Material LoadMaterial(string path)
    {
        // A hit returns the cached asset; on a miss only a non-null result is cached, so a missing
        // path is loaded and logged again on every call.
        if (_materials.ContainsKey(path))
        {
            return _materials[path];
        }
        else
        {
            _temp_material = Resources.Load<Material>(path);
            // Unity objects convert to false when null or destroyed.
            if (_temp_material)
            {
                _materials.Add(path, _temp_material);
            }
            else
            {
                Debug.Log($"{path} is not find (Material)");
            }

            return _temp_material;
        }
    }
    public static Sprite LoadSprite(string path)
    {
        if (_sprites.ContainsKey(path))
        {
            return _sprites[path];
        }
        else
        {
            _temp_sprite = Resources.Load<Sprite>(path);
            if (_temp_sprite)
            {
                _sprites.Add(path, _temp_sprite);
            }
            else
            {
                Debug.Log($"{path} is not find (Sprite)");
            }

            return _temp_sprite;
        }
    }
    public static Texture LoadTexture(string path)
    {
        if (_textures.ContainsKey(path))
        {
            return _textures[path];
        }
        else
        {
            _temp_texture = Resources.Load<Texture>(path);
            if (_temp_texture)
            {
                _textures.Add(path, _temp_texture);
            }
            else
            {
                Debug.Log($"{path} is not find (Texture)");
            }

            return _temp_texture;
        }
    }
    public static GameObject LoadGameObject(string path)
    {
        if (_gameObjects.ContainsKey(path))
        {
            return _gameObjects[path];
        }
        else
        {
            _temp_object = Resources.Load<GameObject>(path);
            if (null != _temp_object)
            {
                _gameObjects.Add(path, _temp_object);
            }
            else
            {
                Debug.LogWarning($"{path} is not find (GameObject)");
            }
            return _temp_object;
        }
    }

    /// <summary>
    /// 에셋을 비동기로 로드하는 함수들
    /// </summary>
    /// <param name="path"> Load하려는 파일 경로 </param>
    public static async System.Threading.Tasks.Task<Material> LoadAsyncMaterial(string path)
    {
        // Waits while a low-memory cleanup is running; after that it matches LoadMaterial.
        while (IsCalledLowMemory) //call low memory
            await _wait_resource_time;

        if (_materials.ContainsKey(path))
        {
            return _materials[path];
        }
        else
        {
            _temp_material = Resources.Load<Material>(path);
            if (_temp_material)
            {
                _materials.Add(path, _temp_material);
            }
            else
            {
                Debug.Log($"{path} is not find (Material)");
            }

            return _temp_material;
        }
    }
    public static async System.Threading.Tasks.Task<Sprite> LoadAsyncSprite(string path)
    {
        while (IsCalledLowMemory) //call low memory
            await _wait_resource_time;

        if (_sprites.ContainsKey(path))
        {
            return _sprites[path];
        }
        else
        {
            _temp_sprite = Resources.Load<Sprite>(path);
            if (_temp_sprite)
            {
                _sprites.Add(path, _temp_sprite);
            }
            else
            {
                Debug.Log($"{path} is not find (Sprite)");
            }

            return _temp_sprite;
        }
    }
    public static async System.Threading.Tasks.Task<Texture> LoadAsyncTexture(string path)
    {
        while (IsCalledLowMemory) //call low memory
            await _wait_resource_time;

        if (_textures.ContainsKey(path))
        {
            return _textures[path];
        }
        else
        {
            _temp_texture = Resources.Load<Texture>(path);
            if (_temp_texture)
            {
                _textures.Add(path, _temp_texture);
            }
            else
            {
                Debug.Log($"{path} is not find (Texture)");
            }

            return _temp_texture;
        }
    }
    public static async System.Threading.Tasks.Task<GameObject> LoadAsyncGameObject(string path)
    {
        while (IsCalledLowMemory) //call low memory
            await _wait_resource_time;

        if (_gameObjects.ContainsKey(path))
        {
            return _gameObjects[path];
        }
        else
        {
            _temp_object = Resources.Load<GameObject>(path);
            if (null != _temp_object)
            {
                _gameObjects.Add(path, _temp_object);
            }
            else
            {
                Debug.LogWarning($"{path} is not find (GameObject)");
            }
            return _temp_object;
        }
    }

    /// <summary>
    /// 각각의 프리팹 파일을 로드하는 함수들
    /// </summary>
    /// <param name="name"/>
    /// <returns></returns>
    public static GameObject LoadPrefab_GUI(string name)
    {
        // The name must split on '_' into exactly two parts: "Shop_Main" maps to
        // "GUI/Prefabs/Shop/Shop_Main".
        _stringBuilder.Append(GUI_PATH);

        string[] strings = name.Split('_');
        if(strings.Length == 2)
        {
            _stringBuilder.Append(strings[0]);
            _stringBuilder.Append("/");
            _stringBuilder.Append(name);

            string path = _stringBuilder.ToString();
            _stringBuilder.Clear();

            if (_gameObjects.ContainsKey(path))
            {
                return _gameObjects[path];
            }
            else
            {
                _temp_object = Resources.Load<GameObject>(path);
                if (null != _temp_object)
                {
                    _gameObjects.Add(path, _temp_object);
                }
                else
                {
                    Debug.Log($"{path} is not find (GameObject)");
                }
                return _temp_object;
            }
        }

        // The builder still holds GUI_PATH on this path, so it is cleared before returning null.
        _stringBuilder.Clear();
        Debug.Log("It's wrong prefab Name!!");
        return null;
    }

    public static GameObject LoadPrefab_Unit(string effect_name)
    {
        // No part count is checked: "Fire_Big_01" maps to "EffectPrefab/3. Unit/Fire/Fire_Big_01",
        // and "Fire" with no underscore maps to ".../Fire/Fire".
        _stringBuilder.Append(EFFECT_PATH_UNIT);

        string[] strings = effect_name.Split('_');
        _stringBuilder.Append(strings[0]);
        _stringBuilder.Append("/");
        _stringBuilder.Append(effect_name);

        string path = _stringBuilder.ToString();
        _stringBuilder.Clear();

        if (_gameObjects.ContainsKey(path))
        {
            return _gameObjects[path];
        }
        else
        {
            _temp_object = Resources.Load<GameObject>(path);
            if(null != _temp_object)
            {
                _gameObjects.Add(path, _temp_object);
            }
            else
            {
                Debug.Log($"{path} is not find (GameObject)");
            }
            return _temp_object;
        }
    }

    public static GameObject LoadPrefab_Enemy(string effect_name)
    {
        // Same path rule as LoadPrefab_Unit, under the enemy folder.
        _stringBuilder.Append(EFFECT_PATH_ENEMY);

        string[] strings = effect_name.Split('_');
        _stringBuilder.Append(strings[0]);
        _stringBuilder.Append("/");
        _stringBuilder.Append(effect_name);

        string path = _stringBuilder.ToString();
        _stringBuilder.Clear();

        if (_gameObjects.ContainsKey(path))
        {
            return _gameObjects[path];
        }
        else
        {
            _temp_object = Resources.Load<GameObject>(path);
            if (null != _temp_object)
            {
                _gameObjects.Add(path, _temp_object);
            }
            else
            {
                Debug.Log($"{path} is not find (GameObject)");
            }
            return _temp_object;
        }
    }
    #endregion

    /// <summary>
    /// Uses the cache, then instantiates the prefab as a child of tr; returns null when the load
    /// fails.
    /// </summary>
    public static GameObject CreateGameObject(string path, Transform tr)
    {
        _temp_object = LoadGameObject(path);

        if (_temp_object)
            return Instantiate(_temp_object, tr);

        return null;
    }

    /// <summary>
    /// Hold the most recent load result for each type; every loader, sync or async, overwrites
    /// them.
    /// </summary>
    private static Material _temp_material;
    private static Sprite _temp_sprite;
    private static Texture _temp_texture;
    private static GameObject _temp_object;

    #region Callback function
    /// <summary>
    /// Ignores further low-memory events until the pending unload finishes, so Clear is not run
    /// again meanwhile.
    /// </summary>
    private void OnLowMemory()
    {
        if (IsCalledLowMemory)
            return;

        IsCalledLowMemory = true;
        Clear(true);
    }

    /// <summary>
    /// Completion of the unload lets waiting async loaders continue.
    /// </summary>
    private void OnClearMemory(AsyncOperation async)
    {
        IsCalledLowMemory = false;
    }
    #endregion
}
