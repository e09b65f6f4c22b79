-- Shows that the start reached Lua.
function Main()
    print("Main.lua: Main reached, game info " .. tostring(GameApplication.Instance.GameInfo ~= nil))
end
