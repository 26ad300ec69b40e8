//BarProgress is the same bar as CustomBarModifier (update_bar(float)): the name resolves to it.
global using BarProgress = global::CustomBarModifier;
