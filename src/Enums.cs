/// <summary>
/// Kinds of user; the values are the ones 15049 and 24004 carry.
/// </summary>
public enum UserType
{
    AdminUser = 0,
    GuestUser = 1,
    ThirdPartyUser = 2,
    AccountUser = 3,
}

/// <summary>
/// Tag categories (a tag id / 100 * 100).
/// </summary>
public enum TypeID
{
    AppType = 0,
    ResStateType = 300,
    OriginType = 400,
}

/// <summary>
/// How a user signed in; the values are those of UserInfoBean.type (0 admin, 1 guest, 2 WeChat).
/// </summary>
public enum OathType
{
    free = 0,
    guest = 1,
    wx = 2,
}

/// <summary>
/// UserInfoBean.tokenexpired.
/// </summary>
public enum WXTokenState
{
    Valid = 0,
    Invalid = 1,
}
