/*
 * Holds process-wide settings: a connection flag and an index, server endpoint URLs, local cache
 * folders and validation patterns. Every property is read-only and is set once when the class is
 * first used, from serverAddress or Application.persistentDataPath, so assigning serverAddress
 * later changes no endpoint. The phone pattern accepts 11 digits starting with 1, for example
 * 13812345678 (1, then 38, then eight digits). The password pattern takes 6 to 16 letters and
 * digits that are neither all digits nor all letters: abc123 passes, 123456 fails.
 */
using UnityEngine;

public static class Config {

    public static int index = 0;

    public static bool isConnect = true;//判断是否联网

    //测试和上线修改：
    public static string serverAddress = "http://kids-school.example";

    /// <summary>
    /// 登录服务器地址，必须是完整的URL，包括http://
    /// </summary>
    public static string LoginServerAddress//用户登录
    {
        // Static initialisers run in declaration order, so serverAddress is already set when this
        // string is built; each endpoint is serverAddress plus its own path.
        get;
    } = $"{serverAddress}/login";

    /// <summary>
    /// 登录前判断该帐号是否已经登录过了
    /// </summary>
    public static string DualLoginCheck//防止重复登录
    {
        get;
    } = $"{serverAddress}/duallogincheck";

    /// <summary>
    /// 登录前判断该已登录帐号是否允许覆盖登录
    /// </summary>
    public static string OverrideLoginCheck//防止重复登录
    {
        get;
    } = $"{serverAddress}/overridelogincheck";

    /// <summary>
    /// 找回密码
    /// </summary>
    public static string FindPasswd
    {
        get;
    } = $"{serverAddress}/changepw";

    /// <summary>
    /// 注册服务器地址，必须是完整的URL，包括http://
    /// </summary>
    public static string LogupServerAddress//用户注册
    {
        get;
    } = $"{serverAddress}/register";

    /// <summary>
    /// 注册服务器是否验证，必须是完整的URL，包括http://
    /// </summary>
    public static string LogupServerCheck//用户注册
    {
        get;
    } = $"{serverAddress}/checkclassindex";

    /// <summary>
    /// 获取服务器存储十本书的进度
    /// </summary>
    public static string GetServerBookData//进度记录
    {
        get;
    } = $"{serverAddress}/updaterecord";

    /// <summary>
    /// 获取会员价格
    /// </summary>
    public static string GetPrice//获取会员价格
    {
        get;
    } = $"{serverAddress}/getprice";

    /// <summary>
    /// 获取本地存储十本书的进度
    /// </summary>
    public static string GetLocationBookData//进度本地缓存
    {
        // Local folders end with '/', so callers append subpaths directly, as ThreadManager does
        // when it adds the lesson folder and the archive name to GetLocationResource.
        get;
    } = $"{Application.persistentDataPath}/BookData/";

    /// <summary>
    /// 获取本地存储十本书的封面
    /// </summary>
    public static string GetLocationBookIcon//图标本地缓存
    {
        get;
    } = $"{Application.persistentDataPath}/BookIcon/";

    /// <summary>
    /// 获取本地unity资源
    /// </summary>
    public static string GetLocationResource//资源本地缓存
    {
        get;
    } = $"{Application.persistentDataPath}/BookResource/";

    /// <summary>
    /// 获取本地解压unity资源
    /// </summary>
    public static string GetLocationResourceJie//解压资源路径
    {
        // Target folder for unpacked lessons; the archives themselves sit under
        // GetLocationResource.
        get;
    } = $"{Application.persistentDataPath}/BookResourceJie/";

    /// <summary>
    /// 获取本地下载消息
    /// </summary>
    public static string GetLocationDownloadMessage//资源本地缓存
    {
        get;
    } = $"{Application.persistentDataPath}/BookDownloadMessage/";

    /// <summary>
    /// 获取存储在服务器的书的封面
    /// </summary>
    public static string GetServerBookIcon//图标服务器存储
    {
        get;
    } = $"{serverAddress}/getcover";

    /// <summary>
    /// 获取服务器,这本书是否已购。
    /// </summary>
    public static string GetServerBookBuyMessage//判断购买
    {
        get;
    } = $"{serverAddress}/bought";

    /// <summary>
    /// 获取购买json
    /// </summary>
    public static string GetServerBookBuy//购买
    {
        get;
    } = $"{serverAddress}/buy";

    /// <summary>
    /// 获取存储在服务器的unity文件
    /// </summary>
    public static string GetServerFile//文件服务器存储
    {
        get;
    } = $"{serverAddress}/getbundle";

    /// <summary>
    /// 获取存储在服务器的unity文件信息
    /// </summary>
    public static string GetServerFileInfo//文件服务器存储
    {
        get;
    } = $"{serverAddress}/getbundleinfo";

    /// <summary>
    /// 安全信息
    /// </summary>
    public static string GetServerAddressInfo { get; } = $"{serverAddress}/userinfo";

    /// <summary>
    /// 手机号正则表达式
    /// </summary>
    public static string PhoneNumRegex { get; } = @"^1([358][0-9]|4[579]|66|7[0135678]|9[89])[0-9]{8}$";

    /// <summary>
    /// 邮箱正则表达式
    /// </summary>
    public static string EmailRegex { get; } = @"^.+@(\[?)[a-zA-Z0-9\-.]+\.([a-zA-Z]{2,3}|[0-9]{1,3})(\]?)$";

    /// <summary>
    /// 密码正则表达式
    /// </summary>
    public static string MiMa { get; } = @"^(?![0-9]+$)(?![a-zA-Z]+$)[0-9A-Za-z]{6,16}$";
}
