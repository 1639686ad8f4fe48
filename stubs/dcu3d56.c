/*
 * A plain stand-in for the native 3D constraint solver dcu3d56.dll (see dcu3d56.h): the
 * dimension system, the callback table, the model of nodes the wrapper adds, the lists and
 * relations it enquires, erasing, labels, the native journal and the debug transmit. It solves
 * nothing.
 */
#include <stdlib.h>
#include <string.h>
#include "dcu3d56.h"

typedef struct { int major, minor, patch; } version_info;

static const char *kind_names[] = { "g", "d", "r", "e", "v", "p" };

/* ---------------------------------------------------------------- helpers */

void stub_journal(dcm_system *s, const char *call)
{
    if (s == NULL)
        return;
    if (s->journal_file != NULL) {
        fprintf(s->journal_file, "%s\n", call);
        fflush(s->journal_file);
    }
    if (s->journal_by_ptr) {
        char line[128];
        int n = snprintf(line, sizeof line, "%s\n", call);
        s->journal_ptr.fwrite_function(line, 1, (size_t)n, s->journal_ptr.file);
        s->journal_ptr.fflush_function(s->journal_ptr.file);
    }
}

dcm_node *stub_find(dcm_system *s, void *p, int kind)
{
    if (s == NULL || p == NULL)
        return NULL;
    for (dcm_node *n = s->first; n != NULL; n = n->next)
        if ((void *)n == p)
            return (kind < 0 || n->kind == kind) ? n : NULL;
    return NULL;
}

dcm_node *stub_new_node(dcm_system *s, int kind, void *app)
{
    dcm_node *n = calloc(1, sizeof *n);
    n->kind = kind;
    n->app = app;
    if (s->last != NULL)
        s->last->next = n;
    else
        s->first = n;
    s->last = n;
    s->n_nodes++;
    return n;
}

static void unlink_node(dcm_system *s, dcm_node *n)
{
    dcm_node *prev = NULL;
    for (dcm_node *m = s->first; m != NULL; prev = m, m = m->next) {
        if (m == n) {
            if (prev != NULL)
                prev->next = n->next;
            else
                s->first = n->next;
            if (s->last == n)
                s->last = prev;
            s->n_nodes--;
            return;
        }
    }
}

static int refers_to(dcm_node *m, dcm_node *n)
{
    return m->g[0] == n || m->g[1] == n || m->g[2] == n || m->d == n;
}

/*
 * Erases n and everything that hangs on it: the dimensions, radii and parameters of a
 * geometry, the variable bound to a dimension or radius, the terms of a variable. Each erased
 * node goes back to the application through erased_node, dependents first.
 */
static void erase_node(dcm_system *s, dcm_node *n)
{
    dcm_node *m = s->first;
    while (m != NULL) {
        dcm_node *next = m->next;
        if (m != n && refers_to(m, n)) {
            erase_node(s, m);
            next = s->first;   /* the list changed: start again */
        }
        m = next;
    }
    for (m = s->first; m != NULL; m = m->next) {
        if (m->set == n)
            m->set = NULL;
        for (int i = 0; i < m->n_pattern; i++)
            if (m->pattern[i] == n)
                m->pattern[i] = NULL;
        for (int i = 0; i < m->n_terms; i++) {
            if (m->terms[i].v == n) {
                m->terms[i] = m->terms[m->n_terms - 1];
                m->n_terms--;
                i--;
            }
        }
    }
    unlink_node(s, n);
    if (s->fn[FN_ERASED_NODE] != NULL)
        ((void (*)(int, void *, void *))s->fn[FN_ERASED_NODE])(n->kind, n, n->app);
    ev_node_erased(s, n);
    bs_node_erased(s, n);
    free(n->label);
    free(n->pattern);
    free(n->terms);
    free(n->biases);
    free(n);
}

/* Fills up to size entries of the node and application arrays; answers how many there are. */
static int answer_list(dcm_node **found, int count, int size, void **dna, void **ada)
{
    for (int i = 0; i < count && i < size; i++) {
        if (dna != NULL)
            dna[i] = found[i];
        if (ada != NULL)
            ada[i] = found[i]->app;
    }
    free(found);
    return count;
}

typedef int (*node_test)(dcm_node *m, dcm_node *n);

/* The nodes m of the given kind for which test(m, n) holds, as a two-pass answer. */
static int list_where(dcm_system *s, int kind, node_test test, dcm_node *n, int size, void **dna, void **ada)
{
    dcm_node **found = malloc(sizeof *found * (size_t)(s->n_nodes + 1));
    int count = 0;
    for (dcm_node *m = s->first; m != NULL; m = m->next)
        if (m->kind == kind && test(m, n))
            found[count++] = m;
    return answer_list(found, count, size, dna, ada);
}

/* Lists with no capacity argument hold at most one node. */
static int unique(dcm_node *m, void **dna, void **ada)
{
    if (m == NULL)
        return 0;
    if (dna != NULL)
        dna[0] = m;
    if (ada != NULL)
        ada[0] = m->app;
    return 1;
}

static int any(dcm_node *m, dcm_node *n) { (void)m; (void)n; return 1; }
static int on(dcm_node *m, dcm_node *n) { return refers_to(m, n); }
static int in_set(dcm_node *m, dcm_node *n)
{
    if (m->set == n)
        return 1;
    for (int i = 0; i < n->n_pattern; i++)
        if (n->pattern[i] == m)
            return 1;
    return 0;
}
static int is_passive(dcm_node *m, dcm_node *unused)
{
    (void)unused;
    return m->fixed == 0 && m->set == NULL;
}
static int term_of(dcm_node *e, dcm_node *v)
{
    for (int i = 0; i < e->n_terms; i++)
        if (e->terms[i].v == v)
            return 1;
    return 0;
}
static int has_term(dcm_node *v, dcm_node *e) { return term_of(e, v); }
static int end_of(dcm_node *p, dcm_node *d) { return d->g[0] == p || d->g[1] == p || p->d == d; }

static char *copy_string(const char *text)
{
    if (text == NULL)
        return NULL;
    char *copy = malloc(strlen(text) + 1);
    strcpy(copy, text);
    return copy;
}

/* ---------------------------------------------------------------- system */

EXPORT dcm_system *DCM3_new_dimension_system2(void *ap, double res_linear, double size)
{
    dcm_system *s = calloc(1, sizeof *s);
    s->ap = ap;
    s->res_linear = res_linear;
    s->size = size;
    stub_default_options(s);
    return s;
}

EXPORT dcm_system *DCM3_new_dimension_system(void *ap)
{
    return DCM3_new_dimension_system2(ap, 1.0e-8, 1000.0);
}

EXPORT void DCM3_delete_dimension_system(dcm_system *s)
{
    if (s == NULL)
        return;
    ENTER(s);
    while (s->first != NULL) {
        dcm_node *n = s->first;
        s->first = n->next;
        ev_node_erased(s, n);
        bs_node_erased(s, n);
        free(n->label);
        free(n->pattern);
        free(n->terms);
        free(n->biases);
        free(n);
    }
    if (s->journal_file != NULL)
        fclose(s->journal_file);
    free(s->ev);
    free(s);
}

EXPORT void DCM3_set_resolution(dcm_system *s, double res_linear, double size)
{
    if (s == NULL)
        return;
    ENTER(s);
    s->res_linear = res_linear;
    s->size = size;
}

EXPORT void DCM3_get_resolution(dcm_system *s, double *res_linear, double *size)
{
    if (s == NULL) {
        *res_linear = *size = 0.0;
        return;
    }
    ENTER(s);
    *res_linear = s->res_linear;
    *size = s->size;
}

EXPORT int DCM3_get_version(dcm_system *s, version_info *vi)
{
    ENTER(s);
    vi->major = 5;
    vi->minor = 6;
    vi->patch = 0;
    return DCM_TRUE;
}

EXPORT int DCM3_register_frustum_functions(dcm_system *s, void **table)
{
    if (s == NULL || table == NULL)
        return DCM_FALSE;
    ENTER(s);
    memcpy(s->fn, table, sizeof s->fn);
    return DCM_TRUE;
}

/* ---------------------------------------------------------------- adding */

EXPORT dcm_node *DCM3_add_g(dcm_system *s, void *ag)
{
    if (s == NULL)
        return NULL;
    ENTER(s);
    return stub_new_node(s, KIND_G, ag);
}

EXPORT dcm_node *DCM3_add_pattern_array_g(dcm_system *s, void *ag, int n_pat, void **g_pat_array)
{
    if (s == NULL || n_pat < 0)
        return NULL;
    ENTER(s);
    for (int i = 0; i < n_pat; i++)
        if (g_pat_array[i] != NULL && stub_find(s, g_pat_array[i], KIND_G) == NULL)
            return NULL;
    dcm_node *n = stub_new_node(s, KIND_G, ag);
    n->n_pattern = n_pat;
    n->pattern = calloc((size_t)n_pat + 1, sizeof *n->pattern);
    for (int i = 0; i < n_pat; i++)
        n->pattern[i] = g_pat_array[i];
    return n;
}

static dcm_node *add_between(dcm_system *s, int kind, int dim_kind, int end_kind, void *ad, void *gn1, void *gn2,
                             void *gn3, int n_ends)
{
    void *ends[3] = { gn1, gn2, gn3 };
    dcm_node *found[3] = { NULL, NULL, NULL };
    for (int i = 0; i < n_ends; i++) {
        found[i] = stub_find(s, ends[i], end_kind);
        if (found[i] == NULL)
            return NULL;
        for (int j = 0; j < i; j++)
            if (found[j] == found[i])
                return NULL;
    }
    dcm_node *n = stub_new_node(s, kind, ad);
    n->dim_kind = dim_kind;
    for (int i = 0; i < n_ends; i++)
        n->g[i] = found[i];
    return n;
}

EXPORT dcm_node *DCM3_add_d(dcm_system *s, void *ad, void *gn1, void *gn2)
{
    ENTER(s);
    return add_between(s, KIND_D, DIM_D, KIND_G, ad, gn1, gn2, NULL, 2);
}

EXPORT dcm_node *DCM3_add_dp(dcm_system *s, void *ad, void *pn1, void *pn2)
{
    ENTER(s);
    return add_between(s, KIND_D, DIM_DP, KIND_P, ad, pn1, pn2, NULL, 2);
}

EXPORT dcm_node *DCM3_add_d3(dcm_system *s, void *ad, void *gn1, void *gn2, void *gn3)
{
    ENTER(s);
    return add_between(s, KIND_D, DIM_D3, KIND_G, ad, gn1, gn2, gn3, 3);
}

EXPORT dcm_node *DCM3_add_r(dcm_system *s, void *ar, void *gn)
{
    ENTER(s);
    return add_between(s, KIND_R, DIM_R, KIND_G, ar, gn, NULL, NULL, 1);
}

EXPORT dcm_node *DCM3_add_bounded_d(dcm_system *s, void *ad, void *gn1, void *gn2)
{
    ENTER(s);
    return add_between(s, KIND_D, DIM_BOUNDED, KIND_G, ad, gn1, gn2, NULL, 2);
}

EXPORT dcm_node *DCM3_add_info_d(dcm_system *s, void *ad, void *gn1, void *gn2)
{
    ENTER(s);
    return add_between(s, KIND_D, DIM_INFO, KIND_G, ad, gn1, gn2, NULL, 2);
}

EXPORT int DCM3_move_to_set(dcm_system *s, void *gn, void *setgn)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G), *set = stub_find(s, setgn, KIND_G);
    if (g == NULL || set == NULL || g == set)
        return DCM_FALSE;
    g->set = set;
    return DCM_TRUE;
}

EXPORT dcm_node *DCM3_parameter_node(dcm_system *s, void *ap, void *gn, void *dn)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G), *d = stub_find(s, dn, KIND_D);
    if (g == NULL || (dn != NULL && d == NULL))
        return NULL;
    dcm_node *p = stub_new_node(s, KIND_P, ap);
    p->g[0] = g;
    p->d = d;
    return p;
}

static dcm_node *add_variable(dcm_system *s, void *av, void *node, int kind)
{
    dcm_node *bound = NULL;
    if (kind >= 0) {
        bound = stub_find(s, node, kind);
        if (bound == NULL)
            return NULL;
        for (dcm_node *m = s->first; m != NULL; m = m->next)
            if (m->kind == KIND_V && m->d == bound)
                return NULL;
    }
    dcm_node *v = stub_new_node(s, KIND_V, av);
    v->d = bound;
    return v;
}

EXPORT dcm_node *DCM3_add_v(dcm_system *s, void *av)
{
    ENTER(s);
    return s == NULL ? NULL : add_variable(s, av, NULL, -1);
}

EXPORT dcm_node *DCM3_add_vd(dcm_system *s, void *av, void *dn)
{
    ENTER(s);
    return add_variable(s, av, dn, KIND_D);
}

EXPORT dcm_node *DCM3_add_vr(dcm_system *s, void *av, void *rn)
{
    ENTER(s);
    return add_variable(s, av, rn, KIND_R);
}

EXPORT dcm_node *DCM3_add_e(dcm_system *s, void *ae)
{
    ENTER(s);
    return s == NULL ? NULL : stub_new_node(s, KIND_E, ae);
}

EXPORT dcm_node *DCM3_add_e_const(dcm_system *s, void *ae, double c)
{
    ENTER(s);
    if (s == NULL)
        return NULL;
    dcm_node *e = stub_new_node(s, KIND_E, ae);
    e->constant = c;
    e->has_constant = 1;
    return e;
}

static int add_term(dcm_system *s, void *ac, double cf, int has_value, void *en, void *vn)
{
    dcm_node *e = stub_find(s, en, KIND_E), *v = stub_find(s, vn, KIND_V);
    if (e == NULL || v == NULL || term_of(e, v))
        return DCM_FALSE;
    e->terms = realloc(e->terms, sizeof *e->terms * (size_t)(e->n_terms + 1));
    dcm_term *t = &e->terms[e->n_terms++];
    t->v = v;
    t->coefficient = ac;
    t->value = cf;
    t->has_value = has_value;
    return DCM_TRUE;
}

EXPORT int DCM3_add_v_to_e(dcm_system *s, void *ac, void *en, void *vn)
{
    ENTER(s);
    return add_term(s, ac, 0.0, 0, en, vn);
}

EXPORT int DCM3_add_v_to_e_value(dcm_system *s, double cf, void *en, void *vn)
{
    ENTER(s);
    return add_term(s, NULL, cf, 1, en, vn);
}

EXPORT void DCM3_change_g_pointer(dcm_system *s, void *node, void *app)
{
    ENTER(s);
    dcm_node *n = stub_find(s, node, -1);
    if (n != NULL)
        n->app = app;
}

EXPORT void DCM3_change_constraint_pointer(dcm_system *s, void *node, void *app)
{
    ENTER(s);
    dcm_node *n = stub_find(s, node, -1);
    if (n != NULL)
        n->app = app;
}

EXPORT void DCM3_fix(dcm_system *s, void *gn)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    if (g != NULL)
        g->fixed = 1;
}

EXPORT void DCM3_fix_p(dcm_system *s, void *pn)
{
    ENTER(s);
    dcm_node *p = stub_find(s, pn, KIND_P);
    if (p != NULL)
        p->fixed = 1;
}

/* ---------------------------------------------------------------- erasing and labels */

#define ERASE(name, kind)                                  \
    EXPORT void name(dcm_system *s, void *node)            \
    {                                                      \
        ENTER(s);                                          \
        dcm_node *n = stub_find(s, node, kind);            \
        if (n != NULL)                                     \
            erase_node(s, n);                              \
    }
ERASE(DCM3_erase_g, KIND_G)
ERASE(DCM3_erase_d, KIND_D)
ERASE(DCM3_erase_r, KIND_R)
ERASE(DCM3_erase_p, KIND_P)
ERASE(DCM3_erase_v, KIND_V)
ERASE(DCM3_erase_e, KIND_E)

#define SET_LABEL(name, kind)                                      \
    EXPORT void name(dcm_system *s, void *node, const char *label) \
    {                                                              \
        ENTER(s);                                                  \
        dcm_node *n = stub_find(s, node, kind);                    \
        if (n != NULL) {                                           \
            free(n->label);                                        \
            n->label = copy_string(label);                         \
        }                                                          \
    }
SET_LABEL(DCM3_set_g_label, KIND_G)
SET_LABEL(DCM3_set_d_label, KIND_D)
SET_LABEL(DCM3_set_r_label, KIND_R)
SET_LABEL(DCM3_set_p_label, KIND_P)
SET_LABEL(DCM3_set_v_label, KIND_V)
SET_LABEL(DCM3_set_e_label, KIND_E)

/* ---------------------------------------------------------------- lists and relations */

#define LIST(name, kind, test)                                                  \
    EXPORT int name(dcm_system *s, int size, void **dna, void **ada)            \
    {                                                                           \
        if (s == NULL)                                                          \
            return 0;                                                           \
        ENTER(s);                                                               \
        return list_where(s, kind, test, NULL, size, dna, ada);                 \
    }
LIST(DCM3_list_g_nodes, KIND_G, any)
LIST(DCM3_list_d_nodes, KIND_D, any)
LIST(DCM3_list_r_nodes, KIND_R, any)
LIST(DCM3_list_v_nodes, KIND_V, any)
LIST(DCM3_list_e_nodes, KIND_E, any)
LIST(DCM3_list_p_nodes, KIND_P, any)

/* Passive geometry: unfixed, in no set, and no dimension, radius or parameter hangs on it. */
EXPORT int DCM3_list_passive_g_nodes(dcm_system *s, int size, void **gna, void **aga)
{
    if (s == NULL)
        return 0;
    ENTER(s);
    dcm_node **found = malloc(sizeof *found * (size_t)(s->n_nodes + 1));
    int count = 0;
    for (dcm_node *g = s->first; g != NULL; g = g->next) {
        if (g->kind != KIND_G || !is_passive(g, NULL))
            continue;
        int used = 0;
        for (dcm_node *m = s->first; m != NULL && !used; m = m->next)
            used = refers_to(m, g) || m->set == g;
        if (!used)
            found[count++] = g;
    }
    return answer_list(found, count, size, gna, aga);
}

EXPORT int DCM3_identify_g(dcm_system *s, void *gn, int *type)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    *type = 0;
    if (g == NULL)
        return OUTCOME_INVALID_PARAMETERS;
    if (s->fn[FN_G_IDENTIFY] == NULL)
        return OUTCOME_FAILED;
    *type = ((int (*)(void *))s->fn[FN_G_IDENTIFY])(g->app);
    return OUTCOME_SUCCEEDED;
}

#define GET_X_OF_Y(name, of_kind, kind, test)                                       \
    EXPORT int name(dcm_system *s, void *node, int size, void **dna, void **ada)    \
    {                                                                               \
        ENTER(s);                                                                   \
        dcm_node *n = stub_find(s, node, of_kind);                                  \
        return n == NULL ? 0 : list_where(s, kind, test, n, size, dna, ada);        \
    }
GET_X_OF_Y(DCM3_get_g_of_g, KIND_G, KIND_G, in_set)
GET_X_OF_Y(DCM3_get_d_of_g, KIND_G, KIND_D, on)
GET_X_OF_Y(DCM3_get_r_of_g, KIND_G, KIND_R, on)
GET_X_OF_Y(DCM3_get_p_of_g, KIND_G, KIND_P, on)
GET_X_OF_Y(DCM3_get_p_of_d, KIND_D, KIND_P, end_of)
GET_X_OF_Y(DCM3_get_d_of_p, KIND_P, KIND_D, on)
GET_X_OF_Y(DCM3_get_e_of_v, KIND_V, KIND_E, term_of)
GET_X_OF_Y(DCM3_get_v_of_e, KIND_E, KIND_V, has_term)

EXPORT int DCM3_get_g_of_d(dcm_system *s, void *dn, int size, void **gna, void **aga)
{
    ENTER(s);
    dcm_node *d = stub_find(s, dn, KIND_D);
    if (d == NULL || d->dim_kind == DIM_DP)
        return 0;
    int count = d->dim_kind == DIM_D3 ? 3 : 2;
    dcm_node **found = malloc(sizeof *found * 3);
    memcpy(found, d->g, sizeof *found * 3);
    return answer_list(found, count, size, gna, aga);
}

/* The node of the given kind that n is bound to through field d, or that is bound to n. */
static dcm_node *bound(dcm_system *s, dcm_node *n, int kind)
{
    if (n == NULL)
        return NULL;
    if (n->d != NULL && n->d->kind == kind)
        return n->d;
    for (dcm_node *m = s->first; m != NULL; m = m->next)
        if (m->kind == kind && m->d == n)
            return m;
    return NULL;
}

EXPORT int DCM3_get_s_of_g(dcm_system *s, void *gn, void **sna, void **asa)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    return unique(g == NULL ? NULL : g->set, sna, asa);
}

EXPORT int DCM3_get_v_of_d(dcm_system *s, void *dn, void **vna, void **ava)
{
    ENTER(s);
    return unique(bound(s, stub_find(s, dn, KIND_D), KIND_V), vna, ava);
}

EXPORT int DCM3_get_v_of_r(dcm_system *s, void *rn, void **vna, void **ava)
{
    ENTER(s);
    return unique(bound(s, stub_find(s, rn, KIND_R), KIND_V), vna, ava);
}

EXPORT int DCM3_get_g_of_r(dcm_system *s, void *rn, void **gna, void **aga)
{
    ENTER(s);
    dcm_node *r = stub_find(s, rn, KIND_R);
    return unique(r == NULL ? NULL : r->g[0], gna, aga);
}

EXPORT int DCM3_get_g_of_p(dcm_system *s, void *pn, void **gna, void **aga)
{
    ENTER(s);
    dcm_node *p = stub_find(s, pn, KIND_P);
    return unique(p == NULL ? NULL : p->g[0], gna, aga);
}

EXPORT int DCM3_get_r_of_v(dcm_system *s, void *vn, void **rna, void **ara)
{
    ENTER(s);
    return unique(bound(s, stub_find(s, vn, KIND_V), KIND_R), rna, ara);
}

EXPORT int DCM3_get_d_of_v(dcm_system *s, void *vn, void **dna, void **ada)
{
    ENTER(s);
    return unique(bound(s, stub_find(s, vn, KIND_V), KIND_D), dna, ada);
}

/* ---------------------------------------------------------------- journal and debug transmit */

/* JournalOptions: Off (0) or no file switches the journal off; any other option switches it on. */
EXPORT int DCM3_journal_by_name(dcm_system *s, const char *file_name, int options, int p_segs)
{
    (void)p_segs;
    if (s == NULL)
        return DCM_FALSE;
    if (s->journal_file != NULL)
        fclose(s->journal_file);
    s->journal_file = NULL;
    if (options == 0 || file_name == NULL || file_name[0] == '\0')
        return DCM_TRUE;
    s->journal_file = fopen(file_name, "w");
    if (s->journal_file == NULL)
        return DCM_FALSE;
    ENTER(s);
    return DCM_TRUE;
}

EXPORT int DCM3_journal_by_ptr(dcm_system *s, dcm_file *fp, int options, int p_segs)
{
    (void)p_segs;
    if (s == NULL)
        return DCM_FALSE;
    s->journal_by_ptr = options != 0 && fp != NULL;
    if (!s->journal_by_ptr)
        return DCM_TRUE;
    s->journal_ptr = *fp;
    ENTER(s);
    return DCM_TRUE;
}

/* Writes the model held, one node a line, to the named file. */
EXPORT int DCM3_debug_xmit(dcm_system *s, const char *f_name, int p_segs)
{
    (void)p_segs;
    if (s == NULL || f_name == NULL)
        return DCM_FALSE;
    ENTER(s);
    FILE *f = fopen(f_name, "w");
    if (f == NULL)
        return DCM_FALSE;
    fprintf(f, "dimension system: resolution %g, size %g, %d nodes\n", s->res_linear, s->size, s->n_nodes);
    for (dcm_node *n = s->first; n != NULL; n = n->next) {
        fprintf(f, "%s %p app %p", kind_names[n->kind], (void *)n, n->app);
        if (n->label != NULL)
            fprintf(f, " label \"%s\"", n->label);
        for (int i = 0; i < 3; i++)
            if (n->g[i] != NULL)
                fprintf(f, " on %p", (void *)n->g[i]);
        if (n->d != NULL)
            fprintf(f, " bound %p", (void *)n->d);
        if (n->set != NULL)
            fprintf(f, " in %p", (void *)n->set);
        if (n->fixed)
            fprintf(f, " fixed");
        if (n->has_constant)
            fprintf(f, " constant %g", n->constant);
        for (int i = 0; i < n->n_terms; i++)
            fprintf(f, " term %p", (void *)n->terms[i].v);
        fprintf(f, "\n");
    }
    fclose(f);
    return DCM_TRUE;
}
