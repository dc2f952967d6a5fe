/*
 * Contract for the data source behind after-save actions. It supplies the current profile, presets
 * for a component, the edition, restrictions for a semantic path and child group data. It also
 * takes object requests and requests for new contextual presets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WAFramework;
using NovaPDFUtils;

namespace ProfileManager
{
    public interface IAfterSaveActionsData
    {
        Preset GetCurrentProfile();
        Collection<Preset> GetPresetsForComponent(Guid guid);
        NovaUtil.EditionType GetEdition();
        Dictionary<string, AtomBehavior> GetRestrictions(string semanticPath);
        void SendObjectRequest(Guid component, Preset preset, bool createNew, string semanticPath);
        Preset RequestNewContextualPreset(string semanticPath);
        Dictionary<string, SubGroupData> GetChildrenData();
    }
}
