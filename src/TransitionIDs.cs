// Transition and state ids: each transition value is the id of the state it leads to.

public enum SceneTranID
{
    init = 201,
    change = 202,
    exit = 203,
    pause = 204,
    active = 206,
}

public enum ApplicationTranID
{
    init = 151,
    active = 152,
}

public enum SubAppPanelTranID
{
    init = 101,
    open = 102,
    cloud = 103,
    local = 104,
    download = 105,
    pendingdownload = 106,
    pendingdown = 106,
    update = 107,
    close = 108,
    loading = 109,
    error = 110,
    zip = 111,
    decompress = 111,
}

public enum SubAppUITranID
{
    init = 113,
    cloud = 114,
    local = 115,
    down = 116,
    download = 116,
    update = 117,
    zip = 118,
    decompress = 118,
    error = 119,
    // the delete state (120); local and error reach it through queue
    queue = 120,
    delete = 120,
}

public enum SubAppUIStateID
{
    Init = 113,
    Cloud = 114,
    Local = 115,
    Down = 116,
    Update = 117,
    Zip = 118,
    Error = 119,
    Queue = 120,
    Del = 120,
}
