/*
 * Keeps battle configs in three layers: the class registered for each config type, the raw xml
 * records for each type, id and ex, and the parsed configs cached by (type, id, ex, passive).
 * AddConfigSource_mono only stores records. Get parses a record the first time its key is asked
 * for and caches the result. A config can Get other configs while it parses, so one lock covers
 * all three maps and is held for the whole parse. RegisterConfig must run for a type before
 * sources are added for it.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BattleSystem;
using Mono.Xml;

/// <summary>
/// 战斗配置管理：按类型注册 ScriptConfig 类，保存 xml 记录（id + ex），
/// 第一次 Get 时才解析（解析时会再 Get 其他配置），按 (id, ex, 是否强制被动) 缓存。
/// </summary>
public class ConfigManager
{
    /// <summary>
    /// Bullet has the same value as BulletConfig, so both names share one registration, one record
    /// set and the same cache keys.
    /// </summary>
    public enum eConfigType
    {
        BattleEffectConfig,
        SkillBehaviorConfig,
        SkillLevelConfig,
        BulletConfig,
        SkillSoundConfig,
        Bullet = BulletConfig,
    }

    public class BattleConfigException : Exception
    {
        public BattleConfigException(string message) : base(message) { }
    }

    public static readonly ConfigManager Instance = new ConfigManager();

    /// <summary>
    /// A C# lock can be taken again by the thread that holds it, so a Get nested inside
    /// FromScript_mono does not block itself.
    /// </summary>
    private readonly object _lock = new object();
    private readonly Dictionary<eConfigType, Type> _types = new Dictionary<eConfigType, Type>();
    // type -> id -> ex -> xml 记录
    private readonly Dictionary<eConfigType, Dictionary<uint, Dictionary<uint, SecurityElement>>> _sources = new Dictionary<eConfigType, Dictionary<uint, Dictionary<uint, SecurityElement>>>();
    /// <summary>
    /// passive is part of the key, so one record read as forced passive and the same record read
    /// normally become two separate cached instances.
    /// </summary>
    private readonly Dictionary<(eConfigType type, uint id, uint ex, bool passive), ScriptConfig> _configs = new Dictionary<(eConfigType, uint, uint, bool), ScriptConfig>();

    public void RegisterConfig(eConfigType type, Type t)
    {
        lock (_lock)
        {
            // Registering a type again replaces its class and drops every record added for it
            // before. Configs already in _configs stay cached.
            _types[type] = t;
            _sources[type] = new Dictionary<uint, Dictionary<uint, SecurityElement>>();
        }
    }

    public bool IsRegistered(eConfigType type)
    {
        lock (_lock)
            return _types.ContainsKey(type);
    }

    /// <summary>
    /// 加入一个 xml 文本的全部记录，同 id 同 ex 的后加覆盖先加
    /// </summary>
    public void AddConfigSource_mono(eConfigType type, string src)
    {
        lock (_lock)
        {
            // The indexer throws KeyNotFoundException when the type was never registered.
            var records = _sources[type];
            foreach (SecurityElement record in MonoXmlUtils.ParseRecords(src))
            {
                // Every record needs a numeric id attribute, or uint.Parse throws. Records read
                // before the bad one stay stored.
                uint id = uint.Parse(record.Attribute("id"));
                string ex = record.Attribute("ex");
                Dictionary<uint, SecurityElement> exs;
                if (!records.TryGetValue(id, out exs))
                    records[id] = exs = new Dictionary<uint, SecurityElement>();
                // A missing or empty ex becomes 0, which is Get's default ex. For example, id="5"
                // with no ex is stored as records[5][0], and a later id="5" ex="2" goes to
                // records[5][2]. Configs already parsed and cached are not replaced by records
                // added later.
                exs[string.IsNullOrEmpty(ex) ? 0 : uint.Parse(ex)] = record;
            }
        }
    }

    /// <summary>
    /// Checks only that the id exists, under any ex. An unregistered type gives false.
    /// </summary>
    public bool IsExist(eConfigType type, uint id)
    {
        lock (_lock)
            return _sources.ContainsKey(type) && _sources[type].ContainsKey(id);
    }

    /// <summary>
    /// Called with no asset collection, passive false and mustExist false.
    /// </summary>
    public ScriptConfig Get(eConfigType type, uint id, uint ex)
    {
        return Get(type, id, null, ex);
    }

    /// <summary>
    /// 取配置，不存在时返回 null（mustExist 时抛 BattleConfigException）
    /// </summary>
    /// <param name="assets">收集该配置用到的资源</param>
    /// <param name="passive">是否强制成为被动</param>
    public ScriptConfig Get(eConfigType type, uint id, HashSet<string> assets = null, uint ex = 0, bool passive = false, bool mustExist = false)
    {
        lock (_lock)
        {
            ScriptConfig cfg;
            var key = (type, id, ex, passive);
            if (!_configs.TryGetValue(key, out cfg))
            {
                Dictionary<uint, Dictionary<uint, SecurityElement>> records;
                Dictionary<uint, SecurityElement> exs;
                SecurityElement record = null;
                // A missing type, id or ex each leaves record null.
                if (_sources.TryGetValue(type, out records) && records.TryGetValue(id, out exs))
                    exs.TryGetValue(ex, out record);
                if (record == null)
                {
                    if (mustExist)
                        throw new BattleConfigException(type + " ID: " + id + " ex: " + ex + " do not exist.");
                    return null;
                }
                // A record exists only for a registered type, so _types[type] is present. The
                // registered class is created with the id as its only constructor argument.
                cfg = (ScriptConfig)Activator.CreateInstance(_types[type], id);
                // 先放入缓存，互相引用的配置不会无限解析
                _configs[key] = cfg;
                try
                {
                    cfg.FromScript_mono(record, passive);
                }
                catch
                {
                    // A failed parse is not cached, so the next Get parses the record again and
                    // the exception still reaches the caller.
                    _configs.Remove(key);
                    throw;
                }
            }
            // Assets are merged on both a cache hit and a fresh parse, so every caller that passes
            // a set gets the config's assets.
            if (assets != null)
                assets.UnionWith(cfg.Assets);
            return cfg;
        }
    }
}
