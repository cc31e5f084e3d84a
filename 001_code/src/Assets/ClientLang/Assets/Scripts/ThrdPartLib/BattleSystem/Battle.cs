/*
 * Turns a battle description, given either as an '&'-delimited string or as an already parsed
 * ErlArray tree, into a BattleScene ready to run. initSystem must run first: it registers the
 * skill, effect, bullet and sound configs with ConfigManager and fills PropNameStr, which
 * parseRole reads while applying attribute bonuses. createBattleScene reads the scene id and both
 * camps. parseRoles then lays each camp out by formation, and parseRole builds each BattleRoleData
 * from its props, attributes and skills, collecting skill assets per role Sid into one cache
 * shared by both camps. The remaining methods convert between the string and ErlArray forms and
 * parse preset command strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

using eConfigType = ConfigManager.eConfigType;

namespace BattleSystem {
	using BattleCmdRecordData = BattleDef.BattleCmdRecordData;
	using eRoleProp = BattleRoleDef.eRoleProp;
	public static class Battle {

		/// <summary>
		/// Reports readiness by asking ConfigManager whether BattleEffectConfig is registered, not
		/// by reading IsInit.
		/// </summary>
		public static bool getIsInit () {
			return ConfigManager.Instance.IsRegistered(eConfigType.BattleEffectConfig);
		}
		
		/// <summary>
		/// Read and written only inside the InitLock block, so repeated or concurrent initSystem
		/// calls do the registration once.
		/// </summary>
		private static bool IsInit = false;
		private static Object InitLock = new Object();
		/// <summary>
		/// dic must hold a source for each of the five config types. A missing key throws
		/// KeyNotFoundException after the types are registered but before IsInit is set, so a later
		/// call runs the whole body again.
		/// </summary>
		public static void initSystem (Dictionary<eConfigType, string> dic) {
			lock (InitLock) {
				if (IsInit)
					return;

				// 注册配置类型
				ConfigManager.Instance.RegisterConfig(eConfigType.BattleEffectConfig, typeof(BattleEffectConfig));
				ConfigManager.Instance.RegisterConfig(eConfigType.SkillBehaviorConfig, typeof(SkillBehaviorConfig));
				ConfigManager.Instance.RegisterConfig(eConfigType.SkillLevelConfig, typeof(SkillLevelConfig));
				ConfigManager.Instance.RegisterConfig(eConfigType.BulletConfig, typeof(BulletConfig));
				ConfigManager.Instance.RegisterConfig(eConfigType.SkillSoundConfig, typeof(SkillSoundConfig));

				ConfigManager.Instance.AddConfigSource_mono(eConfigType.SkillBehaviorConfig, dic[eConfigType.SkillBehaviorConfig]);
				ConfigManager.Instance.AddConfigSource_mono(eConfigType.SkillLevelConfig, dic[eConfigType.SkillLevelConfig]);
				ConfigManager.Instance.AddConfigSource_mono(eConfigType.BattleEffectConfig, dic[eConfigType.BattleEffectConfig]);
				ConfigManager.Instance.AddConfigSource_mono(eConfigType.BulletConfig, dic[eConfigType.BulletConfig]);
				ConfigManager.Instance.AddConfigSource_mono(eConfigType.SkillSoundConfig, dic[eConfigType.SkillSoundConfig]);
				// Set before PropNameStr is filled, but both happen inside the lock, so a second
				// caller waits and then returns early with the map complete.
				IsInit = true;

				// 装备属性名称 存储
				for (int i = 0; i < (int)eRoleProp.Max; i++) {
					eRoleProp p = (eRoleProp)i;
					PropNameStr[p] = p.ToString();
				}
			}
		}

		/// <summary>
		/// Only verifies that BattleSceneConfig data is present and throws if it is not; nothing
		/// else is done here.
		/// </summary>
		public static void dispose() {
			if (!Config.contains<BattleSceneConfig>()) {
				throw new Exception("No Initialization Battle System!");
			}
		}
		
		/// <summary>
		/// String entry point: the battle string becomes an ErlArray via BattleDataStrToErlArr, and
		/// presetCmds goes through ParseBattleCMD. ParseBattleCMD returns an empty array for null
		/// or "null", so this path never passes a null cmdDatas, and the scene gets an empty
		/// command dictionary rather than null.
		/// </summary>
		public static BattleScene createBattleScene (string battleData, bool serverCheck = true, string presetCmds = null, string meUid = null) {
			return createBattleScene(BattleDataStrToErlArr(battleData), serverCheck, ParseBattleCMD(presetCmds), meUid);
		}

		/// <summary>
		/// Reads a camp's morale field: an ErlArray gives one int per element, and any other
		/// ErlType gives a single-element array. This matches BattleDataStrToErl_parseMorale, so
		/// "3,4" yields [3, 4] and "5" yields [5].
		/// </summary>
		public static int[] getLikingValue (ErlType erl) {
			int[] Liking;
			ErlArray moraleErl = erl as ErlArray;
			if (moraleErl != null) {
				Liking = new int[moraleErl.Value.Length];
				for (int i = 0; i < Liking.Length; i++) {
					Liking[i] = moraleErl.Value[i].getValueString().ToInt();
				}
			} else {
				Liking = new int[]{erl.getValueString().ToInt()};
			}
			return Liking;
		}

		/// <summary>
		/// Expects dataPack as [sceneSid, campA, campB, way], with each camp as [id, roles,
		/// awakeRoles, morale, formationSid]. The scene's BattleSceneConfig is fetched first
		/// because its type decides reversal, and the same id keys the optional prop-bonus config.
		/// </summary>
		public static BattleScene createBattleScene (ErlArray dataPack, bool serverCheck = true, BattleCmdRecordData[] cmdDatas = null, string meUid = null) {
			int ErlArrayId = 0;
			string BattleInstanceSid = dataPack.Value[ErlArrayId++].getValueString();
			BattleSceneConfig BD = Config.get<BattleSceneConfig>(BattleInstanceSid);

			ErlArray campA = (ErlArray)dataPack.Value[ErlArrayId++];
			ErlArray campB = (ErlArray)dataPack.Value[ErlArrayId++];
			bool isReversal = false;
			// Reversal applies only to these four scene types, and only when meUid matches camp
			// B's first field.
			if (BD.type == eSceneType.PVP || BD.type == eSceneType.SHARASOJYU || BD.type == eSceneType.GALAXY_FIGHT || BD.type == eSceneType.ServerWar) {
				if (!String.IsNullOrEmpty(meUid)) {
					if (campB.Value[0].getValueString().Equals(meUid))
						isReversal = true;
				}
			}
			ErlArray CampA_CampRoles = (ErlArray)campA.Value[1];
			ErlArray CampA_AwakeRoles = (ErlArray)campA.Value[2];
			int[] CampA_Morale = getLikingValue(campA.Value[3]);
				
			string CampA_FormationSid = campA.Value[4].getValueString();

			ErlArray CampB_CampRoles = (ErlArray)campB.Value[1];
			ErlArray CampB_AwakeRoles = (ErlArray)campB.Value[2];
			int[] CampB_Morale = getLikingValue(campB.Value[3]);
				
			string CampB_FormationSid = campB.Value[4].getValueString();

			// Read after both camps, when ErlArrayId has advanced to index 3.
			int Way = dataPack.Value[ErlArrayId++].getValueString().ToInt();

			// 处理指令预设
			Dictionary<int, List<BattleCmdRecordData>> cmdDic = null;
			// Groups preset commands by ExecuteFrame, keeping input order within a frame: frames
			// 10, 10, 25 give {10: [c0, c1], 25: [c2]}. A null cmdDatas leaves cmdDic null.
			if (cmdDatas != null) {
				cmdDic = new Dictionary<int, List<BattleCmdRecordData>>();
				for (int i = 0; i < cmdDatas.Length; i++) {
					if (!cmdDic.ContainsKey(cmdDatas[i].ExecuteFrame)) {
						cmdDic.Add(cmdDatas[i].ExecuteFrame, new List<BattleCmdRecordData>());
					}
					cmdDic[cmdDatas[i].ExecuteFrame].Add(cmdDatas[i]);
				}
			}

			Dictionary<string, string>[] PropAdditional = new Dictionary<string, string>[2];
			double[][] camp0CDRatio = null, camp1CDRatio = null;
			// Without a BattlePropAdditionalConfig for this scene, both PropAdditional entries and
			// both CD ratio arrays stay null, and parseRole then skips the property multipliers.
			if (Config.contains<BattlePropAdditionalConfig>(BattleInstanceSid)) {
				PropAdditional[0] = Config.get<BattlePropAdditionalConfig>(BattleInstanceSid).camp0Prop;
				PropAdditional[1] = Config.get<BattlePropAdditionalConfig>(BattleInstanceSid).camp1Prop;
				camp0CDRatio = Config.get<BattlePropAdditionalConfig>(BattleInstanceSid).camp0CDRatio;
				camp1CDRatio = Config.get<BattlePropAdditionalConfig>(BattleInstanceSid).camp1CDRatio;
			}

			// ConfigAssetCache is handed to the scene empty. EffectCache is shared by all four
			// parseRoles calls and ends up mapping each role Sid to its skill asset names.
			HashSet<string> ConfigAssetCache = new HashSet<string>();
			Dictionary<string, List<string>> EffectCache = new Dictionary<string, List<string>>();
			// Awake roles are parsed with a null formation, so each camp's awake roles come back
			// as a single [1][1][n] group in dictionary order.
			BattleRoleData[][][] CampA_R = parseRoles(camp0CDRatio, PropAdditional[0], CampA_CampRoles, CampA_FormationSid, EffectCache, 0, CampA_Morale);
			BattleRoleData[][][] CampA_A = parseRoles(camp0CDRatio, PropAdditional[0], CampA_AwakeRoles, null, EffectCache, 0, CampA_Morale);
			BattleRoleData[][][] CampB_R = parseRoles(camp1CDRatio, PropAdditional[1], CampB_CampRoles, CampB_FormationSid, EffectCache, 1, CampB_Morale);
			BattleRoleData[][][] CampB_A = parseRoles(camp1CDRatio, PropAdditional[1], CampB_AwakeRoles, null, EffectCache, 1, CampB_Morale);
			// 阵型内部排序；设置中军调整顺序，
			ClassStaticEx.BubbleSort<BattleRoleData>(CampA_R[0][0], (a, b) => { return a[eRoleProp.Hate] > b[eRoleProp.Hate] ? -1 : 1; });
			for (int i = 0; i < CampB_R.Length; i++) {
				for (int w = 0; w < CampB_R[i].Length; w++) {
					ClassStaticEx.BubbleSort<BattleRoleData>(CampB_R[i][w], (a, b) => { return a[eRoleProp.Hate] > b[eRoleProp.Hate] ? -1 : 1; });
				}
			}

			// LogData re-serializes dataPack, so a scene built directly from an ErlArray still
			// carries the '&'-delimited string form.
			return new BattleScene(BD, CampA_R, CampA_A, CampB_R, CampB_A, Way, cmdDic, serverCheck) {
				ConfigAssetCache = ConfigAssetCache,
				AssetCacheEffect = EffectCache,
				isReversal = isReversal,
				LogData = BattleDataErlArrToStr(dataPack),
			};
		}

		/** 角色数据转换, cdRatio第一维化神,合体,胜神; 第二个维度基础,升一级
	 * rolesDataPack 一个阵营
	 * birthTeam 阵型
	 **/
		private static BattleRoleData[][][] parseRoles (double[][] cdRatio, Dictionary<string, string> propAdditional, ErlArray rolesDataPack, string birthTeam, Dictionary<string, List<string>> configAssetCache, int faction, int[] morale) {
			// Returns roles as [formation][column][row]. Each role pack is keyed by the first
			// value of its first sub-array, which parseRole also uses as the Sid; a repeated key
			// makes Dictionary.Add throw.
			BattleRoleData[][][] result;

			// 角色数据
			Dictionary<string, ErlArray> RoleDataInfo = new Dictionary<string, ErlArray>();
			for (int i = 0; i < rolesDataPack.Value.Length; i++) {
				string uid = ((ErlArray)((ErlArray)rolesDataPack.Value[i]).Value[0]).Value[0].getValueString();
				RoleDataInfo.Add(uid, (ErlArray)rolesDataPack.Value[i]);
			}
			// With no formation, null or "[]", all roles go into one column of one formation in
			// dictionary order, and uidEx is just the running index "0", "1", and so on.
			if (birthTeam == null || birthTeam == "[]") {
				result = new BattleRoleData[1][][];
				result[0] = new BattleRoleData[1][];
				result[0][0] = new BattleRoleData[RoleDataInfo.Count];
				int i = 0;
				foreach (ErlArray erl in RoleDataInfo.Values) {
					result[0][0][i] = parseRole(cdRatio, propAdditional, erl, configAssetCache, morale, i.ToString(), faction);
					i++;
				}
				return result;
			}

			// 创建阵形
			if (faction == 0) {
				string[] formations = birthTeam.Split('|');
				result = new BattleRoleData[formations.Length][][];
				for (int i = 0; i < formations.Length; i++) {
					string[] cols = formations[i].Split('`');
					result[i] = new BattleRoleData[cols.Length][];
					for (int j = 0; j < cols.Length; j++) {
						string[] rows = cols[j].Split(',');
						result[i][j] = new BattleRoleData[rows.Length];
						for (int r = 0; r < rows.Length; r++) {
							// uidEx concatenates the three indices: i=0, j=1, r=2 gives "012", so
							// the role's Uid becomes "UID<sid>_012_0" for faction 0.
							result[i][j][r] = parseRole(cdRatio, propAdditional, RoleDataInfo[rows[r]], configAssetCache, morale, i + j.ToString() + r, faction);
						}
					}
				}
				return result;
			} else {
				string[] formations = birthTeam.Split('|');
				result = new BattleRoleData[formations.Length][][];
				for (int i = 0; i < formations.Length; i++) {
					string[] cols = formations[i].Split('`');
					result[i] = new BattleRoleData[cols.Length][];
					for (int j = 0; j < cols.Length; j++) {
						string[] rows = cols[j].Split(',');
						result[i][j] = new BattleRoleData[rows.Length];
						for (int r = 0; r < rows.Length; r++) {
							result[i][j][r] = parseRole(cdRatio, propAdditional, RoleDataInfo[rows[r]], configAssetCache, morale, i + j.ToString() + r, faction);
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// 解析单个角色
		/// </summary>
		/// <param name="uidEx">Uid_ex</param>
		/// <returns>The role.</returns>
		private static BattleRoleData parseRole (double[][] cdRatio, Dictionary<string, string> scenePropAdditional, ErlArray roleDataPack, Dictionary<string, List<string>> configAssetCache, int[] morale, string uidEx = "", int faction = 0) {
			// roleDataPack is [props, attributes, skills]. Props are positional: index 0 is the
			// Sid, index 1 the level, the middle values map to eRoleProp indices shifted down by
			// one, and the last value is shengBingStar.
			int i = 0;
			BattleRoleData br = new BattleRoleData();

			ErlArray pack = (ErlArray)roleDataPack.Value[0];
			// Uid reads index 0 without advancing i; the Sid line below reads the same value and
			// then advances.
			br.Uid = "UID" + pack.Value[i].getValueString() + "_" + uidEx + "_" + faction;
			br.Sid = pack.Value[i++].getValueString();
			br.LV = pack.Value[i++].getValueString().ToInt();
			br.cdRatio = cdRatio;
			br.Morale = morale;
			br.DB = Config.get<BattleRoleConfig>(br.Sid);
			if (br.DB == null) {
				throw new Exception("Battle.ParseRole Error : " + br.Sid + "(\"BattleRoleConfig\" Cannot Find " + br.Sid + ")");
			}
			string propName;
			for (; i < pack.Value.Length; i++) {
				// The final prop is held back for shengBingStar. With 6 values, indices 2 to 4 set
				// property indices 1 to 3, and index 5 becomes shengBingStar.
				if (i == pack.Value.Length - 1) {
					break;	// 处理客户端 属性与服务器不匹配的情况 BattleRoleConfig
				}
				int j = i - 1;
				propName = ((BattleRoleDef.eRoleProp)j).ToString();
				// 从配置中取得属性初始化
				br.SetInitValue(j, pack.Value[i].getValueString().ToLong());
				// For the DRAGON_ID role, MP is forced to 15 and Swing and Critical to 1,
				// replacing the packed values. The scene multiplier below still applies
				// afterwards.
				if (j.Equals((int)BattleRoleDef.eRoleProp.MP) && br.Sid.Equals(BattleRole.DRAGON_ID)) {
					br.SetInitValue(j, 15);
				}
				if (br.Sid.Equals(BattleRole.DRAGON_ID) && (j.Equals((int)BattleRoleDef.eRoleProp.Swing) || j.Equals((int)BattleRoleDef.eRoleProp.Critical))) {
					br.SetInitValue(j, 1);
				}
				// 属性倍率作用
				if (scenePropAdditional != null && scenePropAdditional.ContainsKey(propName)) {
					br.SetInitValue(j, (long)(br.InitProps[j] * scenePropAdditional[propName].ToFloat()));
				}
			}
			br.shengBingStar = pack.Value[i++].getValueString().ToInt();
			// 战斗属性
			ErlArray erl_Attr = (ErlArray)roleDataPack.Value[1];
			i = 0;
			br.InitBuff = new List<BattleRoleDef.InitBuffInfo>();
			Dictionary<string, float> percentAdds = new Dictionary<string, float>();
			for (int r = 0; r < erl_Attr.Value.Length; r++) {
				var pro = (ErlArray)erl_Attr.Value[r];
				propName = pro.Value[0].getValueString();
				ErlType valueData = pro.Value[1];
				if (propName[0] == 'b') { // 初始化状态
					string buffSid = propName.Substring(1);
					object[] args = new object[(valueData as ErlArray).Value.Length];
					for (int j = 0; j < args.Length; j++)
						args[j] = (valueData as ErlArray).Value[j].getValueString();
					br.InitBuff.Add(new BattleRoleDef.InitBuffInfo() { Args = args, Sid = buffSid });
				} else if (propName[0] == '%') {
					propName = propName.Substring(1);
					if (!percentAdds.ContainsKey(propName))
						percentAdds.Add(propName, 0);
					float f = valueData.getValueString().ToFloat();
					percentAdds[propName] += f;
					// A percent bonus on MaxHp is also credited to Hp, so both scale by the same
					// factor.
					if (propName == PropNameStr[eRoleProp.MaxHp]) {
						string hpName = PropNameStr[eRoleProp.Hp];
						if (!percentAdds.ContainsKey(hpName))
							percentAdds.Add(hpName, 0);
						percentAdds[hpName] += f;
					}
				} else {
					long val = valueData.getValueString().ToLong();
					// A flat MaxHp bonus is also added to CurHp.
					if (propName == PropNameStr[eRoleProp.MaxHp]) {
						br.AddInitValue((int)eRoleProp.CurHp, val);
					}
					br.AddInitValue(propName, val);
				}
			}
			// Percent bonuses apply after every flat add, whatever their order in the list. Two
			// percent entries for the same property with values 10 and 5 sum to 15 and multiply it
			// by 1.15.
			foreach (var item in percentAdds) {
				br.MulInitValue(item.Key, item.Value * 0.01f + 1);
			}


			// 技能
			ErlArray erl_Skill = (ErlArray)roleDataPack.Value[2];
			// There are at least eSkillLimit.Max skill slots, and always one more than the number
			// of entries. Entry 0 may fill both slot 0 and slot 1, and every later entry j goes to
			// slot j + 1.
			br.Skills = new SkillBehaviorConfig[Math.Max(erl_Skill.Value.Length + 1, (int)BattleRoleDef.eSkillLimit.Max)];
			br.SkillLevels = new uint[Math.Max(erl_Skill.Value.Length + 1, (int)BattleRoleDef.eSkillLimit.Max)];
			br.SkillUseLimit = new int[Math.Max(erl_Skill.Value.Length + 1, (int)BattleRoleDef.eSkillLimit.Max)];
			br.ExtraEffectLevels = new uint[Math.Max(erl_Skill.Value.Length + 1, (int)BattleRoleDef.eSkillLimit.Max)];
			br.FuseSkill = new Dictionary<string, string>();
			List<string> skillAssets = new List<string>();
			for (int j = 0; j < erl_Skill.Value.Length; j++) {
				// A trailing entry that is not an ErlArray is not a skill. When it is an ErlList,
				// its [element, skillId] pairs fill FuseSkill, and a repeated element throws on
				// Add.
				if (j == erl_Skill.Value.Length - 1 && !(erl_Skill.Value[j] is ErlArray)) {
					if (erl_Skill.Value[j] is ErlList) {
						ErlList elts = (ErlList)erl_Skill.Value[j];
						for (int p = 0; p < elts.Value.Length; p++) {
							var fuse = elts.Value[p] as ErlArray;
							string elementV = fuse.Value[0].getValueString();
							string skillId = fuse.Value[1].getValueString();
							br.FuseSkill.Add(elementV, skillId);
						}
					}
				} else {
					i = 0;
					var skillEts = (ErlArray)erl_Skill.Value[j];
					uint SBCId = 0, SLC_Level = 0, extraEffectLv = 0;
					// An unparsable skill id becomes 0, while an unparsable level throws. An id or
					// level of 0 skips the entry and leaves its slot null.
					try {
						SBCId = uint.Parse(skillEts.Value[i++].getValueString());
					} catch (Exception) {
						SBCId = 0;
					}
					SLC_Level = uint.Parse(skillEts.Value[i++].getValueString());
					if (SBCId == 0 || SLC_Level == 0) {
						continue;	// 为了便于管理客户端配置,过滤掉ID为0的技能配置
					}
					if (skillEts.Value.Length > 2) {
						// A third value above 0 is stored plus one, so 2 becomes 3. A value of 0,
						// or no third value, leaves extraEffectLv at 0.
						extraEffectLv = uint.Parse(skillEts.Value[2].getValueString()) > 0 ? uint.Parse(skillEts.Value[2].getValueString()) + 1 : 0;
					}

					eConfigType skillType = eConfigType.SkillBehaviorConfig;
					// The first entry is the base skill in slot 0. Its variant 1 from
					// ConfigManager, if one exists, takes slot 1 with the same level and extra
					// level.
					if (j == 0) {
						br.Skills[j] = ConfigManager.Instance.Get(skillType, SBCId, 0) as SkillBehaviorConfig;
						if (br.Skills[j] == null) {
							throw new ConfigManager.BattleConfigException("SkillBehaviorConfig ID: " + SBCId + " do not exist.");
						}
						br.SkillLevels[j] = SLC_Level;
						br.ExtraEffectLevels[j] = extraEffectLv;
						foreach (string assetName in br.Skills[j].Assets) {
							skillAssets.Add(assetName);
						}
						SkillBehaviorConfig tSkill = ConfigManager.Instance.Get(skillType, SBCId, 1) as SkillBehaviorConfig;
						if (tSkill != null) {
							br.Skills[j + 1] = tSkill;
							br.SkillLevels[j + 1] = SLC_Level;
							br.ExtraEffectLevels[j + 1] = extraEffectLv;
							foreach (string assetName in br.Skills[j + 1].Assets) {
								skillAssets.Add(assetName);
							}
						}
					} else {
						// For DRAGON_ID, skill 20000050 is swapped for 20000060 when extraEffectLv
						// is 0.
						if (br.Sid.Equals(BattleRole.DRAGON_ID) && SBCId.Equals(20000050) && extraEffectLv < 1) {
							SBCId = 20000060;
						}
						br.Skills[j + 1] = ConfigManager.Instance.Get(skillType, SBCId, 0) as SkillBehaviorConfig;
						if (br.Skills[j + 1] == null) {
							throw new ConfigManager.BattleConfigException("SkillBehaviorConfig ID: " + SBCId + " do not exist.");
						}
						br.SkillLevels[j + 1] = SLC_Level;
						br.ExtraEffectLevels[j + 1] = extraEffectLv;
						// For HULAO_OFF_ID, entries after index 2 read their third value as the
						// use limit for their slot.
						if (j > 2) {
							if (br.Sid == BattleRole.HULAO_OFF_ID) {
								int limitNum = int.Parse(skillEts.Value[2].getValueString());
								br.SkillUseLimit[j + 1] = limitNum;
							}
						}
						foreach (string assetName in br.Skills[j + 1].Assets) {
							skillAssets.Add(assetName);
						}
					}
				}

			}
			// CacheProperty
			if (!configAssetCache.ContainsKey(br.Sid)) {
				configAssetCache.Add(br.Sid, skillAssets);
			} else {
                if (br.Sid.Equals(BattleRole.DRAGON_ID)) {
					List<string> ListAssets = configAssetCache[br.Sid];
					Dictionary<string, string> dicExist = new Dictionary<string, string>();
					int i_len = ListAssets.Count;
					for (int i2 = 0; i2 < i_len; i2++) {
						if (ListAssets[i2] == null) {
							continue;
						}
						if (!dicExist.ContainsKey(ListAssets[i2]))
							dicExist.Add(ListAssets[i2], ListAssets[i2]);
					}
					i_len = skillAssets.Count;
					for (int i2 = 0; i2 < i_len; i2++) {
						if (skillAssets[i2] == null) {
							continue;
						}
						if (!dicExist.ContainsKey(skillAssets[i2]))
							ListAssets.Add(skillAssets[i2]);
					}
					configAssetCache[br.Sid] = ListAssets;
					ListAssets = null;
					dicExist = null;
				}
			}
			// Slot 0 is null when the first entry was skipped for a zero id or level, or when
			// there were no skill entries.
			if (br.Skills[0] == null) {
				throw new Exception("Role with SID: " + br.Sid + " Can not find base Skill:Attack!");
			}
			return br;
		}

		/// <summary>
		/// Battles the data erl str to erl arr.
		/// 将字符串 转换成 ErlArray
		/// </summary>
		/// <returns>The data erl str to erl arr.</returns>
		/// <param name="str">String.</param>
		public static ErlArray BattleDataStrToErlArr (string str) {
			// Expects twelve '&' fields. Field 0 is the scene id. Each camp then has five fields:
			// its id, '|'-separated roles, optional awake roles, comma-separated morale and
			// formation. The way value is field 11.
			string[] parts = str.Split('&');

			ErlString erl_instanceSid = new ErlString(parts[0]);
			// campA
			ErlString erl_SinisterSid = new ErlString(parts[1]);
			string[] rolesA = parts[2].Split('|');
			ErlArray erl_CampRolesA = BattleDataStrToErlArr_parseRole(rolesA);
			ErlArray erl_AwakeRolesA;
			// An empty awake field becomes an empty ErlArray instead of a parsed list.
			if (!(parts[3]).IsNullOrEmpty()) {
				string[] awakeRolesA = parts[3].Split('|');
				erl_AwakeRolesA = BattleDataStrToErlArr_parseRole(awakeRolesA);
			} else {
				erl_AwakeRolesA = new ErlArray();
			}
			ErlType erl_Morale = BattleDataStrToErl_parseMorale(parts[4].Split(','));
			ErlString erl_formation = new ErlString(parts[5]);
			// campB
			ErlString erl_SinisterSidB = new ErlString(parts[6]);
			string[] rolesB = parts[7].Split('|');
			ErlArray erl_CampRolesB = BattleDataStrToErlArr_parseRole(rolesB);
			ErlArray erl_AwakeRolesB;
			if (!(parts[8]).IsNullOrEmpty()) {
				string[] awakeRolesB = parts[8].Split('|');
				erl_AwakeRolesB = BattleDataStrToErlArr_parseRole(awakeRolesB);
			} else {
				erl_AwakeRolesB = new ErlArray();
			}
			ErlType erl_MoraleB = BattleDataStrToErl_parseMorale(parts[9].Split(','));
			ErlString erl_formationB = new ErlString(parts[10]);
			// camp
			ErlType[] erlTypes = new ErlType[4];
			erlTypes[0] = erl_instanceSid;
			erlTypes[1] = new ErlArray(erl_SinisterSid, erl_CampRolesA, erl_AwakeRolesA, erl_Morale, erl_formation);
			erlTypes[2] = new ErlArray(erl_SinisterSidB, erl_CampRolesB, erl_AwakeRolesB, erl_MoraleB, erl_formationB);
			// The field order matches what createBattleScene indexes: the camps at 1 and 2 with
			// five values each, and the way value at 3.
			erlTypes[3] = new ErlString(parts[11]);
			return new ErlArray(erlTypes);
		}

		private static ErlType BattleDataStrToErl_parseMorale (string[] values) {
			ErlType erlMorale;
			// Several values become an ErlArray and a single value becomes an ErlString, which
			// getLikingValue tells apart.
			if (values.Length > 1) {
				ErlString[] TypeMorale = new ErlString[values.Length];
				for (int i = 0; i < values.Length; i++) {
					TypeMorale[i] = new ErlString(values[i]);
				}
				erlMorale = new ErlArray(TypeMorale);
			} else {
				erlMorale = new ErlString(values[0]);
			}
			return erlMorale;
		}

		/// <summary>
		/// Battles the data erl str to erl arr_parse role.
		/// </summary>
		/// <returns>The data erl str to erl arr_parse role.</returns>
		/// <param name="rolesStr">Roles string.</param>
		private static ErlArray BattleDataStrToErlArr_parseRole (string[] rolesStr) {
			// Each role string is props~unused~skills. Props are comma-separated ints, and skills
			// are '`'-separated lists of comma-separated ints. The middle field is never read, so
			// the attribute slot is an empty ErlArray. "7,3,100,2~~5,1`6,2" gives props
			// [7,3,100,2] and skills [[5,1],[6,2]].
			ErlArray[] roles = new ErlArray[rolesStr.Length];
			for (int i = 0; i < rolesStr.Length; i++) {
				ErlArray[] roleEts = new ErlArray[3];

				string[] tmp = rolesStr[i].Split('~');
				string[] pro = tmp[0].Split(',');
				ErlInt[] pList = new ErlInt[pro.Length];
				for (int j = 0; j < pList.Length; j++) {
					pList[j] = new ErlInt(pro[j].ToInt());
				}
				roleEts[0] = new ErlArray(pList);
				roleEts[1] = new ErlArray();

				string[] str = tmp[2].Split('`');
				ErlArray[] elements = new ErlArray[str.Length];
				for (int j = 0; j < str.Length; j++) {
					string[] elementStr = str[j].Split(',');
					ErlInt[] element = new ErlInt[elementStr.Length];
					for (int f = 0; f < element.Length; f++) {
						element[f] = new ErlInt(elementStr[f].ToInt());
					}
					elements[j] = new ErlArray(element);
				}
				roleEts[2] = new ErlArray(elements);
				roles[i] = new ErlArray(roleEts);
			}
			return new ErlArray(roles);
		}

		/// <summary>
		/// Battles the data erl arr to str.
		/// </summary>
		/// <returns>The data erl arr to str.</returns>
		/// <param name="erlArray">Erl array.</param>
		public static string BattleDataErlArrToStr (ErlArray erlArray) {
			// Writes the twelve '&' fields in the order BattleDataStrToErlArr reads them.
			StringBuilder sb = new StringBuilder();
			int index = 0;

			sb.Append(erlArray.Value[index++].getValueString()).Append("&");
			ErlArray CampA = erlArray.Value[index] as ErlArray;
			sb.Append(CampA.Value[0].getValueString()).Append("&");
			sb.Append(BattleDataErlArrToStr_parseRole((ErlArray)CampA.Value[1])).Append("&");
			sb.Append(BattleDataErlArrToStr_parseRole((ErlArray)CampA.Value[2])).Append("&");
			sb.Append(BattleDataErlArrToStr_parseMorale(CampA.Value[3])).Append("&");
			sb.Append(CampA.Value[4].getValueString()).Append("&");
			index++;
			ErlArray CampB = erlArray.Value[index] as ErlArray;
			sb.Append(CampB.Value[0].getValueString()).Append("&");
			sb.Append(BattleDataErlArrToStr_parseRole((ErlArray)CampB.Value[1])).Append("&");
			sb.Append(BattleDataErlArrToStr_parseRole((ErlArray)CampB.Value[2])).Append("&");
			sb.Append(BattleDataErlArrToStr_parseMorale(CampB.Value[3])).Append("&");
			sb.Append(CampB.Value[4].getValueString()).Append("&");
			index++;

			sb.Append(erlArray.Value[index++].getValueString());
			return sb.ToString();
		}

		private static string BattleDataErlArrToStr_parseMorale (ErlType erlType) {
			StringBuilder sb = new StringBuilder();
			// Arrays are comma-joined and a single value is written as is, mirroring
			// BattleDataStrToErl_parseMorale.
			if (erlType is ErlArray) {
				ErlArray erl = erlType as ErlArray;
				for (int i = 0; i < erl.Value.Length; i++) {
					if (i < erl.Value.Length - 1)
						sb.Append(erl.Value[i].getValueString()).Append(",");
					else
						sb.Append(erl.Value[i].getValueString());
				}
			} else {
				sb.Append(erlType.getValueString());
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Battles the data erl arr to str_parse role.
		/// </summary>
		/// <returns>The data erl arr to str_parse role.</returns>
		/// <param name="erlArray">Roles.</param>
		private static string BattleDataErlArrToStr_parseRole (ErlArray erlArray) {
			// Writes each role as sid, lv and the remaining props, then "~~" so the attribute
			// field stays empty, then the skill entries joined by '`'. Attributes in Value[1] are
			// not written.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < erlArray.Value.Length; i++) {
				int index = 0;
				ErlArray props = (ErlArray)((ErlArray)erlArray.Value[i]).Value[0];
				ErlArray skills = (ErlArray)((ErlArray)erlArray.Value[i]).Value[2];

				string sid = props.Value[index++].getValueString();
				string lv = props.Value[index++].getValueString();
				if (i != 0) {
					sb.Append("|");
				}
				sb.Append(sid).Append(",").Append(lv);
				for (; index < props.Value.Length; index++) {
					sb.Append(",").Append(props.Value[index].getValueString());
				}
				sb.Append("~~");

				for (int j = 0; j < skills.Value.Length; j++) {
					// The final skills entry is written only when it is an ErlList, using that
					// list's own string form; any other final entry is left out.
					if (j == skills.Value.Length - 1) {
						if (skills.Value[j] is ErlList) {
							if (j != 0) {
								sb.Append("`");
							}
							sb.Append(skills.Value[j].getValueString());
						}
					} else {
						if (j != 0) {
							sb.Append("`");
						}
						ErlArray skill = (ErlArray)skills.Value[j];
						for (int k = 0; k < skill.Value.Length; k++) {
							if (k != 0) {
								sb.Append(",");
							}
							sb.Append(skill.Value[k].getValueString());
						}
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parses the battle C.
		/// </summary>
		/// <returns>The battle C.</returns>
		/// <param name="cmd">Cmd.</param>
		public static BattleCmdRecordData[] ParseBattleCMD (string cmd) {
			// Commands are '|'-separated, and each starts with its execute frame before the first
			// '`'. The whole command text, frame included, goes to
			// BattleScene.ParseStringToCmdData. Null or the literal "null" gives an empty array.
			if (cmd != null && cmd != "null") {
				string[] cmdStr = cmd.Split('|');
				BattleCmdRecordData[] result = new BattleCmdRecordData[cmdStr.Length];
				for (int i = 0; i < cmdStr.Length; i++) {
					string[] one = cmdStr[i].Split('`');
					result[i] = new BattleCmdRecordData();
					result[i].ExecuteFrame = one[0].ToInt();
					result[i].CmdData = BattleScene.ParseStringToCmdData(cmdStr[i]);
				}
				return result;
			} else {
				return new BattleCmdRecordData[0];
			}
		}

		/// <summary>
		/// Filled by initSystem with each eRoleProp's name. parseRole compares attribute names
		/// against these values.
		/// </summary>
		public static Dictionary<eRoleProp, string> PropNameStr = new Dictionary<eRoleProp, string>();
	}
}
