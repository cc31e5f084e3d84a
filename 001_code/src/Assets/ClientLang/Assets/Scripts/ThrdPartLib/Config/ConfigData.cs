/// <summary>
/// 表格配置(Config)的记录基类：记录为子类的公有字段，以 id 字段为键
/// </summary>
public class ConfigData {
}
