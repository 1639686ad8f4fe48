/*
 * Part of the plain stand-in for the native solver dcu3d56.dll (see dcu3d56.h): the option
 * table, biases on nodes and application data checking.
 */
#include <stdlib.h>
#include "dcu3d56.h"

/* SetOptionReturn */
#define OPTION_OK_CHANGE 0
#define OPTION_OK_NO_CHANGE 1
#define OPTION_INVALID_KEY 2
#define OPTION_INVALID_VALUE 3

/*
 * The option table: one key a setting, each with its number of values and its default. The
 * values of the Option enum run through the keys in order, so an Option is a key and a value.
 * Keys: status version (240, 250, 260, current), rigid to fixed (on, off), analyse overdefined
 * (on, off), overdefined set status adjustment (on, off), evaluation resolves not consistent
 * (off, on), drag resolves not consistent (off, on), within bounds (within, well defined, under
 * defined), re-evaluation statuses from reset (off, on), OpenMP (off, on), strict pcurve order
 * (points, none), help points as in 46 (off, on), bounded dimensions (as in 48, default),
 * minimum move mode (strict, local).
 */
static const int option_values[OPTION_KEYS] = { 4, 2, 2, 2, 2, 2, 3, 2, 2, 2, 2, 2, 2 };
static const int option_defaults[OPTION_KEYS] = { 3, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 1, 0 };

void stub_default_options(dcm_system *s)
{
    for (int key = 0; key < OPTION_KEYS; key++)
        s->options[key] = option_defaults[key];
}

EXPORT int DCM3_set_option2(dcm_system *s, int key, int value)
{
    ENTER(s);
    if (s == NULL || key < 0 || key >= OPTION_KEYS)
        return OPTION_INVALID_KEY;
    if (value < 0 || value >= option_values[key])
        return OPTION_INVALID_VALUE;
    if (s->options[key] == value)
        return OPTION_OK_NO_CHANGE;
    s->options[key] = value;
    return OPTION_OK_CHANGE;
}

EXPORT void DCM3_set_option(dcm_system *s, int opt)
{
    ENTER(s);
    for (int key = 0; key < OPTION_KEYS && opt >= 0; opt -= option_values[key], key++)
        if (opt < option_values[key])
            DCM3_set_option2(s, key, opt);
}

EXPORT int DCM3_option_state(dcm_system *s, int key, int *value)
{
    ENTER(s);
    *value = 0;
    if (s == NULL || key < 0 || key >= OPTION_KEYS)
        return OPTION_INVALID_KEY;
    *value = s->options[key];
    return OPTION_OK_NO_CHANGE;
}

EXPORT int DCM3_option_default(dcm_system *s, int key, int *value)
{
    ENTER(s);
    *value = 0;
    if (s == NULL || key < 0 || key >= OPTION_KEYS)
        return OPTION_INVALID_KEY;
    *value = option_defaults[key];
    return OPTION_OK_NO_CHANGE;
}

/* DataCheckingMode: off, default, extra or both. */
EXPORT int DCM3_set_application_data_checking(dcm_system *s, int mode)
{
    ENTER(s);
    if (s == NULL || mode < 0 || mode > 3)
        return OUTCOME_INVALID_PARAMETERS;
    s->data_checking = mode;
    return OUTCOME_SUCCEEDED;
}

/* ---------------------------------------------------------------- biases */

/* Bias: strong 1, weak 2. A bias of the same type and component replaces the one held. */
static int add_bias(dcm_system *s, void *node, int kind, int type, double value, int component)
{
    dcm_node *n = stub_find(s, node, kind);
    if (n == NULL || (type != 1 && type != 2))
        return OUTCOME_INVALID_PARAMETERS;
    int i = 0;
    while (i < n->n_biases && !(n->biases[i].type == type && n->biases[i].component == component))
        i++;
    if (i == n->n_biases) {
        n->biases = realloc(n->biases, sizeof *n->biases * (size_t)(n->n_biases + 1));
        n->n_biases++;
    }
    n->biases[i].type = type;
    n->biases[i].value = value;
    n->biases[i].component = component;
    return OUTCOME_SUCCEEDED;
}

EXPORT int DCM3_add_bias_to_g(dcm_system *s, void *gn, int type, double value, int component)
{
    ENTER(s);
    return add_bias(s, gn, KIND_G, type, value, component);
}

EXPORT int DCM3_add_bias_to_p(dcm_system *s, void *pn, int type, double value)
{
    ENTER(s);
    return add_bias(s, pn, KIND_P, type, value, 0);
}

EXPORT int DCM3_add_bias_to_v(dcm_system *s, void *vn, int type, double value)
{
    ENTER(s);
    return add_bias(s, vn, KIND_V, type, value, 0);
}

/* Answers how many biases the node has and fills up to size of them. */
static int enquire_biases(dcm_system *s, void *node, int kind, int size, int *types, double *values, int *components)
{
    dcm_node *n = stub_find(s, node, kind);
    if (n == NULL)
        return 0;
    for (int i = 0; i < n->n_biases && i < size; i++) {
        if (types != NULL)
            types[i] = n->biases[i].type;
        if (values != NULL)
            values[i] = n->biases[i].value;
        if (components != NULL)
            components[i] = n->biases[i].component;
    }
    return n->n_biases;
}

EXPORT int DCM3_enquire_biases_on_g(dcm_system *s, void *gn, int size, int *types, double *values, int *components)
{
    ENTER(s);
    return enquire_biases(s, gn, KIND_G, size, types, values, components);
}

EXPORT int DCM3_enquire_biases_on_p(dcm_system *s, void *pn, int size, int *types, double *values)
{
    ENTER(s);
    return enquire_biases(s, pn, KIND_P, size, types, values, NULL);
}

EXPORT int DCM3_enquire_biases_on_v(dcm_system *s, void *vn, int size, int *types, double *values)
{
    ENTER(s);
    return enquire_biases(s, vn, KIND_V, size, types, values, NULL);
}

static int has_bias(dcm_node *n, int types)
{
    for (int i = 0; i < n->n_biases; i++)
        if (n->biases[i].type & types)
            return 1;
    return 0;
}

/* The nodes of a kind that carry a bias of the given types, two-pass. */
static int list_biased(dcm_system *s, int kind, int types, int size, void **dna, void **ada)
{
    if (s == NULL)
        return 0;
    int count = 0;
    for (dcm_node *n = s->first; n != NULL; n = n->next) {
        if (n->kind != kind || !has_bias(n, types))
            continue;
        if (count < size) {
            if (dna != NULL)
                dna[count] = n;
            if (ada != NULL)
                ada[count] = n->app;
        }
        count++;
    }
    return count;
}

EXPORT int DCM3_list_biased_g_nodes(dcm_system *s, int types, int size, void **gna, void **aga)
{
    ENTER(s);
    return list_biased(s, KIND_G, types, size, gna, aga);
}

EXPORT int DCM3_list_biased_p_nodes(dcm_system *s, int types, int size, void **pna, void **apa)
{
    ENTER(s);
    return list_biased(s, KIND_P, types, size, pna, apa);
}

EXPORT int DCM3_list_biased_v_nodes(dcm_system *s, int types, int size, void **vna, void **ava)
{
    ENTER(s);
    return list_biased(s, KIND_V, types, size, vna, ava);
}

EXPORT int DCM3_use_bias(dcm_system *s, int types)
{
    ENTER(s);
    if (s == NULL)
        return OUTCOME_INVALID_PARAMETERS;
    s->bias_in_use |= types;
    return OUTCOME_SUCCEEDED;
}

/* Removes every bias of the given types from every node. */
EXPORT int DCM3_remove_all_bias(dcm_system *s, int types)
{
    ENTER(s);
    if (s == NULL)
        return OUTCOME_INVALID_PARAMETERS;
    for (dcm_node *n = s->first; n != NULL; n = n->next) {
        int kept = 0;
        for (int i = 0; i < n->n_biases; i++)
            if (!(n->biases[i].type & types))
                n->biases[kept++] = n->biases[i];
        n->n_biases = kept;
    }
    s->bias_in_use &= ~types;
    return OUTCOME_SUCCEEDED;
}
