-- The game panel's model (the host's data for LuaBehaviour): self, the objects Cube and Label, the
-- sound ding and the material red are set by name; each call writes what it did on Label.
local done = {}
local function say(s)
  table.insert(done, s)
  local text = Label:GetComponent("Text") -- nil once the model is being removed
  if text then text.text = table.concat(done, " ") end
end
function awake() say("awake") end
function onenable() say("onenable") end
function start() say("start") end
function ondisable() say("ondisable") end
function ondestroy() print("model ondestroy") end
function luaOnClick1() Cube:SetActive(true) say("1:show") end
function luaOnClick2() Cube:SetActive(false) say("2:hide") end
function luaOnClick3() Cube:GetComponent("MeshRenderer").material = red say("3:" .. red.name) end
function luaOnClick4() local a = self:GetComponent("AudioSource") a.clip = ding a:Play() say("4:" .. ding.name) end
function luaOnClick5() say("5") end
function luaOnClick6() say("6") end
function luaOnClick7() say("7") end
function luaOnClick8() say("8") end
function luaOnClick9() CS.UnityEngine.Object.Destroy(self.gameObject) end
