/*
 * Wraps a mutable list of dynamic query lists that starts empty and can be replaced whole.
 */
using System.Collections.Generic;

namespace MelroLia;

public class OptionsDynamicQueryLists
{
    private List<DynamicQueryList> _items = new();

    public OptionsDynamicQueryLists()
    {
    }

    public List<DynamicQueryList> Items
    {
        get => _items;
        set => _items = value;
    }
}
