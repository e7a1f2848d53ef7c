// Stand-in for Rewired's UserDataStore_PlayerPrefs: saves each map of each player's controllers as XML in PlayerPrefs and loads it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired.Data
{
    public sealed class UserDataStore_PlayerPrefs
    {
        internal UserDataStore_PlayerPrefs() { }

        public void Save()
        {
            foreach (var p in ReInput.AllPlayers) foreach (var m in p.controllers.maps.list) SaveMap(p, m);
            PlayerPrefs.Save();
        }

        public void Load()
        {
            foreach (var p in ReInput.AllPlayers) foreach (var m in p.controllers.maps.list) LoadMap(p, m);
        }

        public void SaveControllerData(int playerId, ControllerType controllerType, int controllerId)
        {
            foreach (var p in ReInput.AllPlayers) if (p.id == playerId) Each(p, controllerType, controllerId, SaveMap);
            PlayerPrefs.Save();
        }

        public void SaveControllerData(ControllerType controllerType, int controllerId)
        {
            foreach (var p in ReInput.AllPlayers) Each(p, controllerType, controllerId, SaveMap);
            PlayerPrefs.Save();
        }

        public void LoadControllerData(int playerId, ControllerType controllerType, int controllerId)
        {
            foreach (var p in ReInput.AllPlayers) if (p.id == playerId) Each(p, controllerType, controllerId, LoadMap);
        }

        public void LoadControllerData(ControllerType controllerType, int controllerId)
        {
            foreach (var p in ReInput.AllPlayers) Each(p, controllerType, controllerId, LoadMap);
        }

        static void Each(Player p, ControllerType type, int controllerId, Action<Player, ControllerMap> action)
        {
            foreach (var m in p.controllers.maps.list.ToArray()) if (m.controllerType == type && m.controllerId == controllerId) action(p, m);
        }

        // One key per player, controller model and map category; joysticks are kept by their name.
        static string Key(Player p, ControllerMap m) =>
            "RewiredSaveData|playerName=" + p.name + "|dataType=ControllerMap|controllerType=" + m.controllerType +
            "|hardwareIdentifier=" + m.controller.name + "|categoryId=" + m.categoryId + "|layoutId=0";

        static void SaveMap(Player p, ControllerMap m)
        {
            var root = new XElement("ControllerMap", new XAttribute("categoryId", m.categoryId), new XAttribute("controllerType", m.controllerType));
            foreach (var e in m.elements)
                root.Add(new XElement("ActionElementMap",
                    new XAttribute("actionId", e.actionId), new XAttribute("elementType", e.elementType),
                    new XAttribute("elementIdentifierId", e.elementIdentifierId), new XAttribute("axisRange", e.axisRange),
                    new XAttribute("axisContribution", e.axisContribution), new XAttribute("invert", e.invert)));
            PlayerPrefs.SetString(Key(p, m), root.ToString(SaveOptions.DisableFormatting));
        }

        static void LoadMap(Player p, ControllerMap m)
        {
            string key = Key(p, m);
            if (!PlayerPrefs.HasKey(key)) return;
            var list = new List<ActionElementMap>();
            try
            {
                foreach (var x in XElement.Parse(PlayerPrefs.GetString(key)).Elements("ActionElementMap"))
                {
                    var e = new ActionElementMap
                    {
                        actionId = int.Parse((string)x.Attribute("actionId"), CultureInfo.InvariantCulture),
                        elementType = Enum.Parse<ControllerElementType>((string)x.Attribute("elementType")),
                        elementIdentifierId = int.Parse((string)x.Attribute("elementIdentifierId"), CultureInfo.InvariantCulture),
                        axisRange = Enum.Parse<AxisRange>((string)x.Attribute("axisRange")),
                        axisContribution = Enum.Parse<Pole>((string)x.Attribute("axisContribution")),
                        invert = bool.Parse((string)x.Attribute("invert")),
                    };
                    bool validElement = m.controller.IsAxis(e.elementIdentifierId) == (e.elementType == ControllerElementType.Axis) && m.controller.ElementName(e.elementIdentifierId).Length > 0;
                    if (DefaultMap.Action(e.actionId) != null && validElement) list.Add(e);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Rewired: the saved map " + key + " could not be read: " + ex.Message);
                return;
            }
            m.Load(list);
        }
    }
}
