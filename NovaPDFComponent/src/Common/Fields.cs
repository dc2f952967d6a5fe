// Shared pieces of the profile components: a value atom whose labels come from this assembly,
// atoms made of several value fields, and the stored form of the passwords a preset keeps.
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Controls;
using CryptUtil;
using CustomControls;
using WAFramework;

namespace NovaPDFComponent
{
    /// <summary>
    /// A PropertyAtom of this assembly (its label is looked up in this assembly's resources.xaml).
    /// ChooseFrom lists the values of an enum in a ComboBox atom; each value is shown by the
    /// resource "EnumType_Value" (or the key given with the values).
    /// </summary>
    public class ValueAtom : PropertyAtom
    {
        public ValueAtom(string viewProperty, AtomControlKind kind)
            : base(viewProperty, kind)
        {
        }

        public void ChooseFrom(Type enumType)
        {
            ChooseFrom(Enum.GetValues(enumType), v => enumType.Name + "_" + v);
        }

        /// <summary>Lists the given values, each shown by the resource labelKey(value).</summary>
        public ValueAtom ChooseFrom(IEnumerable values, Func<object, string> labelKey)
        {
            SetChoices(values, v => FindString(labelKey(v)));
            return this;
        }

        /// <summary>Limits a Numeric atom.</summary>
        public ValueAtom Range(double minimum, double maximum)
        {
            ((NumericSpin)ValueControl).Minimum = minimum;
            ((NumericSpin)ValueControl).Maximum = maximum;
            return this;
        }
    }

    /// <summary>
    /// An atom made of several value fields of its component (e.g. a check box and the text it goes
    /// with). The first field is labelled by the atom's own resource (its class name), each further
    /// field by the resource labelKey (by default its view property without "View").
    /// </summary>
    public class FieldsAtom : Atom
    {
        private readonly StackPanel _panel = new StackPanel();

        public FieldsAtom()
        {
            Content = _panel;
        }

        protected ValueAtom Add(string viewProperty, AtomControlKind kind, string labelKey = null)
        {
            ValueAtom field = new ValueAtom(viewProperty, kind);
            field.LabelKey = _panel.Children.Count == 0 ? LabelKey : labelKey ?? viewProperty.Replace("View", string.Empty);
            _panel.Children.Add(field);
            return field;
        }

        protected ValueAtom AddChoice(string viewProperty, Type enumType, string labelKey = null)
        {
            ValueAtom field = Add(viewProperty, AtomControlKind.ComboBox, labelKey);
            field.ChooseFrom(enumType);
            return field;
        }

        public override void FocusDefault()
        {
            if (_panel.Children.Count > 0)
            {
                ((Atom)_panel.Children[0]).FocusDefault();
            }
        }
    }

    /// <summary>
    /// A password as a preset keeps it: encrypted with NovaCryptUtil under the key the profile
    /// manager uses (an unset password stays "", as the save checks expect).
    /// </summary>
    public static class StoredPassword
    {
        public const string Key = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string Read(string stored)
        {
            return string.IsNullOrEmpty(stored) ? string.Empty : NovaCryptUtil.DecryptString(stored, Key);
        }

        public static string Write(string text)
        {
            return NovaCryptUtil.EncryptString(text ?? string.Empty, Key);
        }

        /// <summary>Reads the password held in property of target (a preset or a part of it).</summary>
        public static string Get(object target, string property)
        {
            PropertyInfo info = target == null ? null : target.GetType().GetProperty(property);
            return info == null ? string.Empty : Read(info.GetValue(target, null) as string);
        }

        /// <summary>Stores a password typed in a view through Component.SetView; an unchanged text is left as it is.</summary>
        public static void Set(Component component, object target, string property, string text, string viewName)
        {
            if (target != null && Get(target, property) != (text ?? string.Empty))
            {
                component.SetView(target, property, Write(text), viewName);
            }
        }
    }
}
